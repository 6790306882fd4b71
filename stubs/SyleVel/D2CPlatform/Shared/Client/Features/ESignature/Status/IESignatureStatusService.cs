// Stand-in for the maker's shared library (not served): e-signature status.
using SyleVel.D2CPlatform.Models.BusinessEntity;

namespace SyleVel.D2CPlatform.Shared.Client.Features.ESignature.Status;

public interface IESignatureStatusService
{
    Task<ValueResponse<ESignatureStatusModel>> GetStatusAsync(int policyId, string appUri, string returnPage);
}
