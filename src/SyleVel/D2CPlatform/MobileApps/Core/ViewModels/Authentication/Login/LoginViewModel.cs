/*
 * On its first appearance the screen asks the app-status service about this app version and,
 * unless the answer is "Fine", shows the status screen. SignInCommand signs in with UserName and
 * Password and stores the returned user in the session as "User". It then loads the default policy
 * through IServiceOrchestrator, which also caches that policy's billing details. A cancelled
 * policy without reinstatement details leads to the cancelled-policy screen; any other success
 * makes the dashboard the navigation root.
 */
using System.Reactive;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Notifications;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.CancelledPolicy;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Login;
using SyleVel.D2CPlatform.Shared.Client.Features.AppStatus;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Authentication.Login;

/// <summary>
/// Sign-in screen: checks the app status once, signs the user in and opens the dashboard, or the
/// cancelled-policy screen when the default policy is cancelled without reinstatement details.
/// </summary>
public class LoginViewModel : BaseViewModel
{
    /// <summary>
    /// Per instance, and set before the await, so a second appearance during the check does not
    /// start another one.
    /// </summary>
    private bool _appStatusChecked;

    [Reactive] public string UserName { get; set; }
    [Reactive] public string Password { get; set; }

    public ReactiveCommand<Unit, Unit> SignInCommand { get; }

    public LoginViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c) : base(l, essentials, p, n, m, c)
    {
        Title = "Sign In";
        SignInCommand = ReactiveCommand.CreateFromTask(SignInAsync);
        // Clears only the password when the message arrives; the user name stays.
        m.Subscribe<string>(this, "RemoveCredentialsFromLoginView", _ => Password = string.Empty);
    }

    public override async void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);
        if (_appStatusChecked)
        {
            return;
        }

        _appStatusChecked = true;
        var status = await Service<IAppStatusService>().GetAppStatusAsync(AppInfo.VersionString);
        // A null response or null Value shows nothing.
        if (status?.Value is { } reason && reason != "Fine")
        {
            await _navigationService.PushViewModel<GeneralAppStatusNotificationViewModel>(reason);
        }
    }

    private async Task SignInAsync()
    {
        ShowAlertMessage = false;
        var response = await Service<ILoginService>().SignInAsync(UserName, Password);
        // Failure means the call was not successful or returned no user. The first server message
        // is shown, or the fallback text if there is none.
        if (response?.Successful != true || response.Value is null)
        {
            AlertMessage = response?.Messages?.FirstOrDefault() ?? "Sign in failed. Please try again.";
            ShowAlertMessage = true;
            return;
        }

        // Must come before the policy load, which reads the "User" entry.
        await _stateManagerContainer.Session.SetAsync("User", response.Value);
        var policy = await Service<IServiceOrchestrator>().GetDefaultPolicyAsync();
        if (policy?.Flags?.IsCancelled == true)
        {
            var details = await Service<IReinstatementDetailsService>().GetAsync(policy.PolicyNumber);
            // When details exist, the flow continues on to the dashboard.
            if (details?.Value is null)
            {
                await _navigationService.PushViewModel<PolicyCancelledViewModel>(new NavModel { Policy = policy });
                return;
            }
        }

        await _navigationService.PushViewModel<DashboardViewModel>(setAsRoot: true);
    }
}
