// Stand-in for the maker's shared library (not served): coverages.
using SyleVel.D2CPlatform.Models.BusinessEntity;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;

public interface ICoveragesService
{
    Task<ValueResponse<CoveragesModel>> GetActiveCoveragesAsync(int policyId);
}
