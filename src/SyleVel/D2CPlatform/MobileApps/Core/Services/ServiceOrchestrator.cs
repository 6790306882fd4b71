/*
 * Fetches policies for the session's "User" entry, picks the current-term one and writes its
 * billing details into the session, keyed by term. Refreshing by id does the same for a single
 * policy. Both paths share CacheBillingDetails, which does nothing when no policy came back.
 */
using System.Linq;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.Models.Enums;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Loads the signed-in user's policy from the backend and caches its billing details in the
    /// session under StateKey.BillingDetails(term).
    /// </summary>
    public class ServiceOrchestrator : IServiceOrchestrator
    {
        private readonly IPolicyService _policyService;
        private readonly StateManagerContainer _state;

        public ServiceOrchestrator(IPolicyService policyService, StateManagerContainer state)
        {
            _policyService = policyService;
            _state = state;
        }

        public async Task<PolicyModel> GetDefaultPolicyAsync()
        {
            var user = await _state.Session.GetAsync<AuthenticatedUserModel>("User");
            var policies = await _policyService.GetPoliciesAsync(user);
            // Takes the first policy whose Term is Current. It is null when the response, its
            // Items or a match is missing, and that null is returned to the caller.
            var policy = policies?.Items?.FirstOrDefault(p => p.Term == PolicyTerm.Current);
            await CacheBillingDetails(policy);
            return policy;
        }

        public async Task RefreshPolicyDataById(int policyId)
        {
            var response = await _policyService.GetPolicyByIdAsync(policyId);
            await CacheBillingDetails(response?.Value);
        }

        private async Task CacheBillingDetails(PolicyModel policy)
        {
            if (policy != null)
            {
                // Keyed by term, so refreshing a policy overwrites the entry for its term.
                await _state.Session.SetAsync(StateKey.BillingDetails(policy.Term), policy.BillingDetails);
            }
        }
    }
}
