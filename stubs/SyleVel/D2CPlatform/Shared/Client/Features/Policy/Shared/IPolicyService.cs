// Stand-in for the maker's shared library (not served): policies.
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

public interface IPolicyService
{
    Task<ListResponse<PolicyModel>> GetPoliciesAsync(AuthenticatedUserModel user);

    Task<ValueResponse<PolicyModel>> GetPolicyByIdAsync(int policyId);
}
