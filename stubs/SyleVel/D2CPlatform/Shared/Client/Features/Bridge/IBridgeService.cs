// Stand-in for the maker's shared library (not served): requote and self-service bridges.
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Models.BusinessEntity.Policy.Response;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Bridge;

public interface IBridgeService
{
    Task<ValueResponse<RequoteURLResponse>> GetRequoteBridge(PolicyModel policy, string baseAddress, AuthenticatedUserModel user);

    Task<ValueResponse<bool>> IsRequoteEligible(PolicyModel policy, string baseAddress, AuthenticatedUserModel user);

    Task<ValueResponse<string>> GetSelfServiceBridgeUrlAsync(AuthenticatedUserModel user, SelfServiceBridgeUrlRequestModel request);
}
