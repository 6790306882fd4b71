/*
 * Shows a title built from the current policy and offers two actions: opening the claims screen,
 * and dialing the claims department number from AppSettings. Init sets the title only after the
 * base initialization has been awaited. Both commands are created lazily and cached.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Claims;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide
{
    public class RoadSideSafeLocationViewModel : PolicyBaseViewModel
    {
        private ICommand _claimsCommand;

        public ICommand OnClaimsCommand => (_claimsCommand ??= new Command(ExecuteClaimsCommand));
        public readonly IEssentialsWrapper _essentialsService;

        public RoadSideSafeLocationViewModel(
            ILoggingService l,
            IEssentialsWrapper essentials,
            IPopUpHelper p,
            INavigationService n,
            IMessagingCenterWrapper m,
            IConnectivityChecks c,
            IDCardService idc)
            : base(l, essentials, p, n, m, c, idc)
        {
            _essentialsService = this.Service<IEssentialsWrapper>();
        }

        public override async Task Init(NavModel initData)
        {
            await base.Init(initData);
            // Policy is read only after base.Init has finished. A policy number of 12345 gives
            // "Your Policy #12345", and [Reactive] makes the assignment raise a change
            // notification for bindings.
            PolicyTitle = "Your Policy #" + Policy.PolicyNumber;
        }


        private async void ExecuteClaimsCommand()
        {
            await _navigationService.PushViewModel<ClaimsViewModel>(true);
        }

        private ICommand _callCommand;
        public ICommand OnCallCommand => (_callCommand ??= new Command(ExecuteCallCommand));

        [Reactive] public string PolicyTitle { get; set; }

        private async void ExecuteCallCommand()
        {
            // Hands the configured claims number to the platform dialer through the _essentials
            // wrapper.
            _essentials.PlacePhoneCall(AppSettings.ClaimsDepartmentPhone);
        }
    }
}
