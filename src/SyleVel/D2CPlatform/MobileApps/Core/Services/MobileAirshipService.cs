/*
 * Reads the signed-in user from session state under "User", then opts that user name in to the
 * push service with the policy number. It does nothing when there is no user, when the user is
 * already opted in, or when the "EnablePushNotifications" flag is off.
 */
using System.Threading.Tasks;
using Stubs;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Opts the signed-in user in to push notifications once, tagged with the policy number.
    /// </summary>
    public class MobileAirshipService : IMobileAirshipService
    {
        private readonly IFeatureChecker _featureChecker;
        private readonly StateManagerContainer _state;
        private readonly PushServiceStandIn _pushService;

        public MobileAirshipService(IFeatureChecker featureChecker, StateManagerContainer state, PushServiceStandIn pushService)
        {
            _featureChecker = featureChecker;
            _state = state;
            _pushService = pushService;
        }

        public async Task HandlePushNotificationOptInAsync(PolicyModel policy)
        {
            var user = await _state.Session.GetAsync<AuthenticatedUserModel>("User");
            // The checks short-circuit, so the feature flag is read only for a user who is present
            // and not yet opted in.
            if (user == null || _pushService.IsOptedIn(user.UserName) || !await _featureChecker.IsEnabledAsync("EnablePushNotifications"))
            {
                return;
            }

            // A null policy sends a null policy number.
            await _pushService.OptInAsync(user.UserName, policy?.PolicyNumber);
        }
    }
}
