/*
 * Declares two roadside question view models that add nothing to RoadsideQuestionsViewModel except
 * the roadside title. This gives the initial and final question steps distinct types, which
 * navigation by type, such as PushViewModel<T>, can target separately.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.Events;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide
{
    public class RoadsideInitialQuestionsViewModel : RoadsideQuestionsViewModel
    {
        public RoadsideInitialQuestionsViewModel(ILoggingService l,
            IEssentialsWrapper essentials,
            IPopUpHelper p,
            INavigationService n,
            IMessagingCenterWrapper m,
            IConnectivityChecks c,
            IDCardService idc,
            IEventsService ev) : base(l, essentials, p, n, m, c, idc, ev)
        {
            // Both constructors pass every dependency straight to the base and differ only in the
            // class that declares them.
            Title = AppResources.RoadSideAssistanceTitle;
        }
    }

    public class RoadsideFinalQuestionsViewModel : RoadsideQuestionsViewModel
    {
        public RoadsideFinalQuestionsViewModel(ILoggingService l,
            IEssentialsWrapper essentials,
            IPopUpHelper p,
            INavigationService n,
            IMessagingCenterWrapper m,
            IConnectivityChecks c,
            IDCardService idc,
            IEventsService ev) : base(l, essentials, p, n, m, c, idc, ev)
        {
            Title = AppResources.RoadSideAssistanceTitle;

        }
    }
}
