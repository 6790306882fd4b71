// Stand-in for the maker's shared library (not served): payment history.
using SyleVel.D2CPlatform.Models.BusinessEntity;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Payments.History;

public interface IPaymentHistoryService
{
    Task<ListResponse<HistoricPaymentModel>> GetPaymentHistoryAsync(string policyNumber);
}
