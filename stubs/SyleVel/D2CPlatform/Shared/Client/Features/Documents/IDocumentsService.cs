// Stand-in for the maker's shared library (not served): policy documents.
using SyleVel.D2CPlatform.Models.BusinessEntity;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Documents;

public interface IDocumentsService
{
    Task<ListResponse<PolicyDocumentModel>> GetDocumentsAsync(string policyNumber);

    Task<ValueResponse<byte[]>> GetDocumentPdfAsync(string policyNumber, PolicyDocumentModel document, bool isContractDoc);

    Task<ValueResponse<byte[]>> GetIdCardPdfAsync(string policyNumber);
}
