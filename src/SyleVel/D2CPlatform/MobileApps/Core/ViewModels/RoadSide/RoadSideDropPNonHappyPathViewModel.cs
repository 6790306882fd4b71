/*
 * Backs the screen that ConfirmLocation shows when the drop-off is 15 miles or more from the
 * breakdown. The title names the roadside policy when one exists, and three commands let the user
 * call the roadside line, go back to the drop-off screen, or leave for the dashboard.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using ReactiveUI.Fody.Helpers;
using System.Windows.Input;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide
{
    public class RoadSideDropPNonHappyPathViewModel : PolicyBaseViewModel
    {
        public readonly IEssentialsWrapper _essentialsService;
        private ICommand _callCommand;
        private ICommand _okCommand;
        private ICommand _cancelCommand;
        

        public ICommand OnCallCommand
        {
            // Each command is created on first read and then reused.
            get => _callCommand ?? (_callCommand = new Command(() => ExecuteCallCommand()));
        }

        public ICommand OnOkCommand
        {
            get => _okCommand ?? (_okCommand = new Command(() => ExecuteOkCommand()));
        }

        public ICommand OnCancelCommand
        {
            get => _cancelCommand ?? (_cancelCommand = new Command(() => ExecuteCancelCommand()));
        }

        [Reactive] public string PolicyTitle { get; set; }
        public RoadSideDropPNonHappyPathViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc)
            : base(l, essentials, p, n, m, c, idc)
        {
            _essentialsService = Service<IEssentialsWrapper>();
        }

        public override async Task Init(NavModel initData)
        {
            await base.Init(initData);

            // The main policy number is the fallback title, and it is replaced only when a road
            // product is found.
            string policyNumber = Policy.PolicyNumber;
            PolicyTitle = "Your Policy #" + policyNumber;

            // Takes the first product named "road", ignoring case; without one, the title shows the
            // main policy number.
            var roadProduct = Policy.AsPolicy()?.AncillaryProducts?.FirstOrDefault(c => c.Product.ToLower().Equals("road", StringComparison.OrdinalIgnoreCase));
            if (roadProduct == null) return;
            policyNumber = roadProduct.PolicyNumber;
            PolicyTitle = "Your Roadside Policy #" + policyNumber;
        }

        private void ExecuteCallCommand()
        {
            // Dials the number from AppSettings.RoadsidePhone.
            _essentials.PlacePhoneCall(AppSettings.RoadsidePhone);
        }

        private async void ExecuteOkCommand()
        {
            // Pops back to the drop-off screen that pushed this page, so the user can choose
            // another location.
            await _navigationService.PopViewModel(true, false);
        }

        private void ExecuteCancelCommand()
        {
            // Leaves the roadside flow without submitting the request.
            _navigationService.NavigateToDashboard();
        }


    }
}
