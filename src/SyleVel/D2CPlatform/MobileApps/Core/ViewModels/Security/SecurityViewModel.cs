/*
 * Drives a security settings page that holds a biometric sign-in switch and a menu of security
 * actions. Init marks the page as loading, restores the saved switch state from local storage, and
 * then builds the menu, which ends the loading state. When the user turns the switch on after
 * loading, the code checks that a fingerprint is available and asks the user to confirm it through
 * the biometric service. An unavailable sensor or a failed confirmation turns the switch back off.
 * Picking a menu entry runs a command that pushes the change-password page.
 */
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Authentication.ChangePassword;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Login;
using System.Threading.Tasks;
using static SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard.HamburgerMenuViewModel;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using Plugin.Fingerprint;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Security
{
    public class SecurityViewModel : PolicyBaseViewModel
    {
        private bool _isBiometricsToggled;
        private readonly StateManagerContainer _state;
        private readonly IBiometricService _biometricService;
        private readonly IPopUpHelper _popUpHelper;
        private readonly ILoginService _loginService;
        /// <summary>
        /// Each entry holds a label, a second string (empty on this page) and the page type that
        /// NavigateToPageAsync switches on.
        /// </summary>
        private List<Tuple<string, string, MenuPageTypes>> menuItems;
        private Command onMenuItemCommand;

        public SecurityViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc)
            : base(l, essentials, p, n, m, c, idc)
        {
            // The command passes the tapped tuple straight to NavigateToPageAsync.
            OnMenuItemCommand = new Command<Tuple<string, string, MenuPageTypes>>(async x => await NavigateToPageAsync(x));
            _state = this.Service<StateManagerContainer>();
            _biometricService = this.Service<IBiometricService>();
            _loginService = this.Service<ILoginService>();
            _popUpHelper = this.Service<IPopUpHelper>();
        }

        [Reactive]
        public List<Tuple<string, string, MenuPageTypes>> MenuItems
        {
            get => menuItems;
            set
            {
                // Equals compares list references, so a newly built list counts as a change even
                // when its entries match.
                if (Equals(menuItems, value))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref menuItems, value);
                this.RaisePropertyChanged(nameof(MenuItems));
            }
        }

        [Reactive]
        public Command OnMenuItemCommand
        {
            get => onMenuItemCommand;
            set
            {
                if (Equals(onMenuItemCommand, value))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref onMenuItemCommand, value);
                this.RaisePropertyChanged(nameof(OnMenuItemCommand));
            }
        }

        public bool IsBiometricsToggled
        {
            get => _isBiometricsToggled;
            set
            {
                // Each real change is written to local storage under the key that Init reads,
                // without waiting for the write to finish.
                if (_isBiometricsToggled == value) { return; }
                _isBiometricsToggled = value;
                this.RaisePropertyChanged();
                _state.Local.SetAsync("BiometricEnrollment", value);
                // The loading check keeps Init from prompting when it only restores a stored true.
                // Only a switch turned on afterwards starts the check, which runs without being
                // awaited.
                if (_isBiometricsToggled && PageState != LayoutState.Loading)
                {
                    _ = DisplayBiometricsAsync();
                }
            }
        }

        public override async Task Init(NavModel initData)
        {
            await base.Init(initData);
            // This must come before the assignment below, so the setter sees the loading state and
            // skips the biometric prompt. SetMenuOptionsAsync clears the state at its end.
            PageState = LayoutState.Loading;
            IsBiometricsToggled = await _state.Local.GetAsync<bool>("BiometricEnrollment");
            await SetMenuOptionsAsync();
        }

        private async Task NavigateToPageAsync(Tuple<string, string, MenuPageTypes> menuPage)
        {
            // Only the change-password type navigates; any other entry is ignored.
            if (menuPage.Item3 == MenuPageTypes.ChangePassword)
            {
                await _navigationService.PushViewModel<ChangePasswordViewModel>();
            }
        }

        private async Task SetMenuOptionsAsync()
        {
            var items = new List<Tuple<string, string, MenuPageTypes>>();
            // The entry appears only while this feature flag is on, so the menu can come out
            // empty.
            var isChangePasswordEnabled = await _featureManager.IsEnabledAsync("DisplayChangePasswordOnMenu");

            if (isChangePasswordEnabled)
            {
                items.Add(
                    Tuple.Create(
                        "Change Password",
                        string.Empty,
                        MenuPageTypes.ChangePassword));
            }

            MenuItems = items;
            // This ends the loading window opened in Init. From here on, turning the switch on
            // prompts for biometrics.
            PageState = LayoutState.None;
        }

        private async Task DisplayBiometricsAsync()
        {
            // Passing false checks availability without allowing a fallback; no usable fingerprint
            // shows a notice and turns the toggle back off, storing false.
            if(!await CrossFingerprint.Current.IsAvailableAsync(false))
            {
                // Going through the setter stores false, and because the value is false it cannot
                // start another prompt.
                IsBiometricsToggled = false;
                await _popUpHelper.ShowPopup(new()
                {
                    Title = AppResources.BiometricAuthenticationFailedTitle,
                    Description = AppResources.BiometricNoFingerprintRegistered,
                    DescriptionTextType = TextType.Text,
                    ButtonMode = Constants.PopUpButtonMode.OneButton,
                    AcceptAction = HidePopup,
                    AcceptButtonTitle = "OK",
                    AllowBackgroundTapToClose = true
                });
            }
            else
            {
                {
                    // This runs only when a fingerprint is available. Any status other than
                    // Succeeded, such as a cancel, turns the switch back off and stores false.
                    var result = await _biometricService.ConfirmBiometricsAsync();
                    if (result.Status == Plugin.Fingerprint.Abstractions.FingerprintAuthenticationResultStatus.Succeeded)
                    {
                        // The setter has already stored true; this writes it again and waits for
                        // the write.
                        await _state.Local.SetAsync("BiometricEnrollment", true);
                    }
                    else
                    {
                        IsBiometricsToggled = false;
                    }
                }
            }
        }
    }
}
