/*
 * Menu screen whose one command takes a MenuPageTypes value and pushes the matching screen's view
 * model. Several values share a destination through the default arm of the switch.
 */
using System.Reactive;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.ContactUs;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Notifications;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.PrivacyLegal;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Profile;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Settings;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.StoreLocator;
using ReactiveUI;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard
{
    /// <summary>
    /// The app menu: opens profile, contact us, notifications, settings, privacy and legal, and the
    /// store finder.
    /// </summary>
    public class HamburgerMenuViewModel : PolicyBaseViewModel
    {
        /// <summary>
        /// Values the menu passes as the command parameter; their order has no effect on
        /// navigation.
        /// </summary>
        public enum MenuPageTypes
        {
            Profile,
            ContactUs,
            Notifications,
            Settings,
            PrivacyLegal,
            TermsConditions,
            CaliforniaPrivacy,
            ChangePassword,
            Security,
            FindAStore
        }

        public ReactiveCommand<MenuPageTypes, Unit> OnMenuItemCommand { get; }

        public HamburgerMenuViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc)
            : base(l, essentials, p, n, m, c, idc)
        {
            Title = "Menu";
            // A typed command, so each menu item binds its parameter as a MenuPageTypes value.
            OnMenuItemCommand = ReactiveCommand.CreateFromTask<MenuPageTypes>(NavigateToPageAsync);
        }

        /// <summary>
        /// Five values have their own arm. Values without one, such as PrivacyLegal,
        /// TermsConditions and CaliforniaPrivacy, open PrivacyLegalViewModel. No arm throws, so any
        /// value, including an unlisted integer cast to the enum, navigates somewhere.
        /// </summary>
        private Task NavigateToPageAsync(MenuPageTypes page) => page switch
        {
            MenuPageTypes.Profile => _navigationService.PushViewModel<UserProfileViewModel>(),
            MenuPageTypes.ContactUs => _navigationService.PushViewModel<ContactUsViewModel>(),
            MenuPageTypes.Notifications => _navigationService.PushViewModel<NotificationsViewModel>(),
            MenuPageTypes.Settings => _navigationService.PushViewModel<SettingsViewModel>(),
            MenuPageTypes.FindAStore => _navigationService.PushViewModel<StoreLocatorViewModel>(),
            _ => _navigationService.PushViewModel<PrivacyLegalViewModel>()
        };
    }
}
