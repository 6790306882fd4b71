/*
 * Backs a settings page with a dark-mode switch and a menu that leads to the security page and to
 * external pages. The constructor starts building the menu without waiting, so MenuItems is filled
 * in once the feature-flag check finishes. The constructor also wires the menu command to
 * NavigateToPageAsync. Changing the dark-mode switch applies the theme on the main thread and
 * tells the tab bar to restyle.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.Maui.Services;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Security;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using static SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard.HamburgerMenuViewModel;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Settings
{
    public class SettingsViewModel : PolicyBaseViewModel
    {
        private List<Tuple<string, string, MenuPageTypes>> menuItems;
        private Command onMenuItemCommand;
        /// <summary>
        /// The field starts from the app's current dark-mode setting, so the switch matches the
        /// theme when the page opens.
        /// </summary>
        private bool darkModeApplied = App.IsDarkModeEnabled;

        public SettingsViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc)
            : base(l, essentials, p, n, m, c, idc)
        {
            SetMenuOptions();
            OnMenuItemCommand = new Command<Tuple<string, string, MenuPageTypes>>(async x => await NavigateToPageAsync(x));
        }

        public bool DarkModeApplied
        {
            get => darkModeApplied;
            set
            {
                if (darkModeApplied == value)
                {
                    return;
                }

                darkModeApplied = value;
                this.RaisePropertyChanged();
                // The theme change and the message run on the main thread and are not awaited, so
                // the setter returns before the theme is applied.
                MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    ((App)Microsoft.Maui.Controls.Application.Current).SetDarkMode(darkModeApplied);
                    // The message is sent after the theme is set, so listeners restyle the tab
                    // strip for the new mode.
                    WeakReferenceMessenger.Default.Send(new UpdateTabBarMessage("TabStripStyleChange"));
                });
            }
        }

        [Reactive]
        public List<Tuple<string, string, MenuPageTypes>> MenuItems
        {
            get => menuItems;
            set
            {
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

        private async Task NavigateToPageAsync(Tuple<string, string, MenuPageTypes> menuPage)
        {
            // Terms and conditions and the final branch open pages outside the app through
            // Launcher; only Security stays inside the app.
            if(menuPage.Item3 == MenuPageTypes.TermsConditions)
            {
                await Launcher.OpenAsync("https://www.insurer.example/terms-and-conditions");
            }
            else if(menuPage.Item3 == MenuPageTypes.Security)
            {
                await _navigationService.PushViewModel<SecurityViewModel>();

            }
            else
            {
                // Any type other than the two above opens this external page, including types this
                // menu never adds.
                await Launcher.OpenAsync("https://privacy.insurer.example/ca-notice-at-collection");
            }
        }

        /// <summary>
        /// The constructor returns while the flag check is still pending, and MenuItems is set when
        /// the check completes.
        /// </summary>
        private async void SetMenuOptions()
        {
            var items = new List<Tuple<string, string, MenuPageTypes>>();
            // The security entry uses the change-password flag. When the flag is off, the menu is
            // empty and the security page cannot be reached from here.
            var isChangePasswordEnabled = await _featureManager.IsEnabledAsync("DisplayChangePasswordOnMenu");

            if (isChangePasswordEnabled)
            {
                items.Add(
                    Tuple.Create(
                        AppResources.SettingsSecurity,
                        "\uF023",
                        MenuPageTypes.Security));
            }

            MenuItems = items;
        }
    }
}
