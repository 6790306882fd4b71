/*
 * Sets only the screen title; all other behaviour comes from PolicyBaseViewModel.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.AccidentChecklist;

/// <summary>
/// Accident checklist screen, opened from the roadside screens.
/// </summary>
public class AccidentChecklistViewModel : PolicyBaseViewModel
{
    /// <summary>
    /// Passes every service straight to the base class.
    /// </summary>
    public AccidentChecklistViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        Title = "Accident Checklist";
    }
}
