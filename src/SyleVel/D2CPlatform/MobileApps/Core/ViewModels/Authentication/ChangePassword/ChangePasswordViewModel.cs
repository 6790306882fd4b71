/*
 * Sets only the screen title; behaviour comes from BaseViewModel, which receives each service
 * unchanged.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Authentication.ChangePassword;

/// <summary>
/// Change-password screen, opened from Security.
/// </summary>
public class ChangePasswordViewModel : BaseViewModel
{
    public ChangePasswordViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c) : base(l, essentials, p, n, m, c)
    {
        Title = "Change Password";
    }
}
