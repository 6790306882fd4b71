// Stand-in for the maker's shared library (not served): reinstatement details.
using SyleVel.D2CPlatform.Models.BusinessEntity;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;

public interface IReinstatementDetailsService
{
    Task<ValueResponse<ReinstatementDetailsModel>> GetAsync(string policyNumber);
}
