/*
 * Backs a roadside screen that shows a policy title and offers two actions: calling the roadside
 * phone number from AppSettings, or going back to the dashboard. Init builds the title from the
 * loaded policy. The commands are created on first access and reused after that.
 */
using System;
using System.Windows.Input;
using SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Models;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Policy.Shared;
using ReactiveUI.Fody.Helpers;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;
using System.Linq;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide
{
    public class RoadSideNonHappyPathViewModel : PolicyBaseViewModel
    {
        public readonly IEssentialsWrapper _essentialsService;
        private ICommand _callCommand;
        private ICommand _okCommand;

        /// <summary>
        /// Each command is created on its first read and cached in its field, so bindings always
        /// get the same instance.
        /// </summary>
        public ICommand OnCallCommand => _callCommand ?? (_callCommand = new Command(ExecuteCallCommand));
        public ICommand OnOkCommand => _okCommand ?? (_okCommand = new Command(ExecuteOkCommand));        

        [Reactive]
        public string PolicyTitle { get; set; }

        public RoadSideNonHappyPathViewModel(ILoggingService l,
            IEssentialsWrapper essentials,
            IPopUpHelper p,
            INavigationService n,
            IMessagingCenterWrapper m,
            IConnectivityChecks c,
            IDCardService idc) : base(l, essentials, p, n, m, c, idc)
        {
            _essentialsService = Service<IEssentialsWrapper>();
        }


        public override async Task Init(NavModel initData)
        {
            await base.Init(initData);
            var policyNo = Policy.PolicyNumber;
            PolicyTitle = $"Your Policy #{policyNo}";

            // With a roadside add-on product, the title shows its number rather than the main
            // policy's. Matched case-insensitively on "road".
            var roadProduct = Policy.AsPolicy()?.AncillaryProducts?.FirstOrDefault(c => c.Product.ToLower().Equals("road", StringComparison.OrdinalIgnoreCase));
            // Only the first matching add-on counts, and if AsPolicy or its product list is null,
            // the main-policy title stays. E.g. an add-on "Road" numbered R9 gives "Your Roadside
            // Policy #R9".
            if (roadProduct != null)
            {
                policyNo = roadProduct.PolicyNumber;
                PolicyTitle = $"Your Roadside Policy #{policyNo}";
            }
        }

        private void ExecuteCallCommand()
        {
            _essentials.PlacePhoneCall(AppSettings.RoadsidePhone);
        }
        private void ExecuteOkCommand()
        {
            _navigationService.NavigateToDashboard();
        }
    }
}
