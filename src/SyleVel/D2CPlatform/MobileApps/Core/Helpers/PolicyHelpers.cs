/*
 * Finds policy terms for the signed-in user: GetPolicyByTerm takes the default policy from the
 * orchestrator and picks the asked-for term from GetTermsAsync, which loads the user's policies
 * and keeps those sharing the default policy's root number.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Models.Enums;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.Helpers
{
    public static class PolicyHelpers
    {
        /// <summary>
        /// The signed-in user's default policy in the given term, or null.
        /// </summary>
        public static async Task<PolicyModel> GetPolicyByTerm(PolicyTerm term)
        {
            var policy = await App.Services.GetService<IServiceOrchestrator>().GetDefaultPolicyAsync();
            return (await GetTermsAsync(policy)).FirstOrDefault(p => p.Term == term);
        }

        /// <summary>
        /// Every term (current, renewal) the signed-in user has of the given policy.
        /// </summary>
        internal static async Task<List<PolicyModel>> GetTermsAsync(PolicyModel policy)
        {
            if (policy is null)
            {
                // No policy gives an empty list, so GetPolicyByTerm then returns null.
                return new();
            }

            var user = await App.Services.GetService<StateManagerContainer>().Session.GetAsync<AuthenticatedUserModel>("User");
            var response = await App.Services.GetService<IPolicyService>().GetPoliciesAsync(user);
            // Only a null response or item list falls back to the given policy alone; a list with
            // no match stays empty.
            return response?.Items?.Where(p => p.GetRootPolicyNumber() == policy.GetRootPolicyNumber()).ToList() ?? new() { policy };
        }
    }
}
