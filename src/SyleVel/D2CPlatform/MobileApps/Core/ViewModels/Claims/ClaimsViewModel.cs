/*
 * Claims screen whose one command pushes the claims contact screen; everything else comes from
 * PolicyBaseViewModel.
 */
using System.Reactive;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using ReactiveUI;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Claims
{
    /// <summary>
    /// Claims home: leads to the claims department contact screen.
    /// </summary>
    public class ClaimsViewModel : PolicyBaseViewModel
    {
        public ReactiveCommand<Unit, Unit> ContactClaimsCommand { get; }

        public ClaimsViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc)
            : base(l, essentials, p, n, m, c, idc)
        {
            Title = "Claims";
            // Pushes the contact screen with no navigation data.
            ContactClaimsCommand = ReactiveCommand.CreateFromTask(() => _navigationService.PushViewModel<ContactClaimsViewModel>());
        }
    }
}
