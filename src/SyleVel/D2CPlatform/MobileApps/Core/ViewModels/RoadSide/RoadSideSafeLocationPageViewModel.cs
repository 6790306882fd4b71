/*
 * Offers two choices on a roadside screen. The no command pushes RoadSideCall911ViewModel. The yes
 * command builds a new RoadSideQuestionsService holding an empty NsdCustomerServiceRequest, loads
 * the shared question set into it, and pushes RoadsideInitialQuestionsViewModel with that request
 * as navigation data. Both commands are created lazily and cached.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide
{
    public class RoadSideSafeLocationPageViewModel : PolicyBaseViewModel
    {
        private ICommand _noCommand;

        /// <summary>
        /// The ??= creates the command only on the first read, so every later binding gets the same
        /// instance.
        /// </summary>
        public ICommand OnNoCommand => (_noCommand ??= new Command(ExecuteOnNoCommand));

        private ICommand _yesCommand;

        public ICommand OnYesCommand => (_yesCommand ??= new Command(ExecuteOnYesCommand));

        public RoadSideSafeLocationPageViewModel(
            ILoggingService l,
            IEssentialsWrapper essentials,
            IPopUpHelper p,
            INavigationService n,
            IMessagingCenterWrapper m,
            IConnectivityChecks c,
            IDCardService idc)
            : base(l, essentials, p, n, m, c, idc)
        {
        }

        private async void ExecuteOnNoCommand()
        {
            await _navigationService.PushViewModel<RoadSideCall911ViewModel>(true);
        }

        private async void ExecuteOnYesCommand()
        {
            RoadSideQuestionsService serviceRequest = new RoadSideQuestionsService();
            serviceRequest.CustomerServiceRequest = new NsdCustomerServiceRequest();
            // Loading must finish before Questions is copied into the request; otherwise the
            // request would take whatever list RoadSideQuestionsData held before.
            await RoadSideQuestionsData.LoadQuestionsAsync();
            serviceRequest.Questions = RoadSideQuestionsData.Questions;
            await _navigationService.PushViewModel<RoadsideInitialQuestionsViewModel>(serviceRequest,true);
        }
    }
}
