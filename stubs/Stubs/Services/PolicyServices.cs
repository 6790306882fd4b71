// Stand-in for the insurer's servers: policies, reinstatement, coverages, e-signature and bridges.
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Models.BusinessEntity.Policy.Response;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.Bridge;
using SyleVel.D2CPlatform.Shared.Client.Features.ESignature.Status;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace Stubs;

internal sealed class PolicyService : IPolicyService
{
    public Task<ListResponse<PolicyModel>> GetPoliciesAsync(AuthenticatedUserModel user)
    {
        var backend = Backend.Current;
        if (backend.User(user?.UserName) is not { } u)
        {
            return Reply.Fail<ListResponse<PolicyModel>>("Unknown user.");
        }

        var terms = u.PolicyNumbers.Select(backend.Policy).Where(p => p != null).SelectMany(p => p.Terms.OrderBy(t => t.Term));
        return Reply.List(Backend.Copy(terms.ToList()));
    }

    public Task<ValueResponse<PolicyModel>> GetPolicyByIdAsync(int policyId) =>
        Backend.Current.Term(policyId) is { } term
            ? Reply.Value(Backend.Copy(term))
            : Reply.Fail<ValueResponse<PolicyModel>>($"No policy with id {policyId}.");
}

internal sealed class ReinstatementDetailsService : IReinstatementDetailsService
{
    public Task<ValueResponse<ReinstatementDetailsModel>> GetAsync(string policyNumber) =>
        Backend.Current.Policy(policyNumber)?.ReinstatementDetails is { } details
            ? Reply.Value(Backend.Copy(details))
            : Reply.Fail<ValueResponse<ReinstatementDetailsModel>>($"No reinstatement details for policy {policyNumber}.");
}

internal sealed class CoveragesService : ICoveragesService
{
    public Task<ValueResponse<CoveragesModel>> GetActiveCoveragesAsync(int policyId) =>
        Backend.Current.PolicyOfTerm(policyId)?.Coverages is { } coverages
            ? Reply.Value(Backend.Copy(coverages))
            : Reply.Fail<ValueResponse<CoveragesModel>>($"No coverages for policy id {policyId}.");
}

internal sealed class ESignatureStatusService : IESignatureStatusService
{
    public Task<ValueResponse<ESignatureStatusModel>> GetStatusAsync(int policyId, string appUri, string returnPage) =>
        Backend.Current.PolicyOfTerm(policyId) is { } policy
            ? Reply.Value(Backend.Copy(policy.ESignatureStatus) ?? new ESignatureStatusModel())
            : Reply.Fail<ValueResponse<ESignatureStatusModel>>($"No policy with id {policyId}.");
}

internal sealed class BridgeService : IBridgeService
{
    public Task<ValueResponse<RequoteURLResponse>> GetRequoteBridge(PolicyModel policy, string baseAddress, AuthenticatedUserModel user) =>
        Backend.Current.Policy(policy?.PolicyNumber) is { } data
            ? Reply.Value(Backend.Copy(data.Requote) ?? new RequoteURLResponse())
            : Reply.Fail<ValueResponse<RequoteURLResponse>>($"No policy {policy?.PolicyNumber}.");

    public Task<ValueResponse<bool>> IsRequoteEligible(PolicyModel policy, string baseAddress, AuthenticatedUserModel user) =>
        Backend.Current.Policy(policy?.PolicyNumber) is { } data
            ? Reply.Value(data.Requote?.IsRequoteEligible == true)
            : Reply.Fail<ValueResponse<bool>>($"No policy {policy?.PolicyNumber}.");

    public Task<ValueResponse<string>> GetSelfServiceBridgeUrlAsync(AuthenticatedUserModel user, SelfServiceBridgeUrlRequestModel request) =>
        Backend.Current.User(user?.UserName)?.SelfServiceBridgeUrl is { } url
            ? Reply.Value($"{url}&page={request.DestinationPage}")
            : Reply.Fail<ValueResponse<string>>("No self-service bridge for this user.");
}
