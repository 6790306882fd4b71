/*
 * Contract for reading a policy's payment history. NetworkCache implements it by caching
 * successful answers.
 */
using System.Threading.Tasks;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.History;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    public interface INetworkCache
    {
        Task<ListResponse<HistoricPaymentModel>> GetPaymentHistoryAsync(string policyNumber);
    }
}
