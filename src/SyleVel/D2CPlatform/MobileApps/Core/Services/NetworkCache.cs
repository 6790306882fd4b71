using System.Collections.Concurrent;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.History;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Payment history per policy number; successful answers are kept for the app's lifetime.
    /// </summary>
    public class NetworkCache : INetworkCache
    {
        private readonly IPaymentHistoryService _paymentHistoryService;
        private readonly ConcurrentDictionary<string, ListResponse<HistoricPaymentModel>> _history = new();

        public NetworkCache(IPaymentHistoryService paymentHistoryService)
        {
            _paymentHistoryService = paymentHistoryService;
        }

        public async Task<ListResponse<HistoricPaymentModel>> GetPaymentHistoryAsync(string policyNumber)
        {
            // A null policy number shares the empty-string key, because ConcurrentDictionary
            // rejects null keys.
            if (_history.TryGetValue(policyNumber ?? string.Empty, out var cached))
            {
                return cached;
            }

            // Two concurrent calls for one number can both reach the service, and the last
            // successful answer is the one stored.
            var response = await _paymentHistoryService.GetPaymentHistoryAsync(policyNumber);
            if (response?.Successful == true)
            {
                // Failed or null responses are returned but not stored, so the next call asks the
                // service again.
                _history[policyNumber ?? string.Empty] = response;
            }

            return response;
        }
    }
}
