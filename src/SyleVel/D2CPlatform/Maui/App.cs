/*
 * The MAUI application: it sets two color resources, exposes static accessors over the service
 * provider MauiProgram stores (settings, session manager, brand flags from configuration), holds
 * flags the screens share, and opens its window on a navigation page rooted at the login view
 * model. The accessors resolve on every read, so using them before Services is set throws.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Authentication.Login;

namespace SyleVel.D2CPlatform.Maui
{
    /// <summary>
    /// The application: app-wide state the view models share, and the window on the login screen.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            Resources["DefaultBorderColor"] = Colors.Gray;
            Resources["JALTARIX_Error_Red"] = Colors.Red;
        }

        public static IServiceProvider Services { get; internal set; }

        public static IAppSettings Settings => Services.GetRequiredService<IAppSettings>();

        public static ISessionManager SessionMgr => Services.GetRequiredService<ISessionManager>();

        /// <summary>
        /// Read from configuration on each access; the brand flags compare it exactly and
        /// case-sensitively, so a missing "Brand" key makes all four false.
        /// </summary>
        private static string Brand => Services.GetRequiredService<IConfiguration>()["Brand"];

        public static bool IsBrandDirectAuto => Brand == "DirectAuto";

        public static bool IsBrandEncompass => Brand == "Encompass";

        public static bool IsBrandJALTARIX => Brand == "JALTARIX";

        public static bool IsBrandJALTARIX360 => Brand == "JALTARIX360";

        public static bool isiOS => DeviceInfo.Platform == DevicePlatform.iOS;

        /// <summary>
        /// Whether the dashboard checks the e-signature status when it shows.
        /// </summary>
        public static bool ShouldCheckESign { get; set; } = true;

        public static bool ShouldResetMenu { get; set; }

        /// <summary>
        /// The last billing payment method the dashboard saw.
        /// </summary>
        public static string BillingDetailsPaymentMethod { get; set; }

        /// <summary>
        /// Changed only through SetDarkMode, which sets UserAppTheme in the same call so the two
        /// stay in step.
        /// </summary>
        public static bool IsDarkModeEnabled { get; private set; }

        public void SetDarkMode(bool enabled)
        {
            UserAppTheme = enabled ? AppTheme.Dark : AppTheme.Light;
            IsDarkModeEnabled = enabled;
        }

        protected override Window CreateWindow(IActivationState activationState)
            => new Window(new NavigationPage(Services.GetRequiredService<NavigationService>().CreateRootPage<LoginViewModel>()));

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
            // The deep-link task is discarded, not awaited, so this override returns before the
            // link is handled.
            _ = Services.GetRequiredService<NotificationService>().ReceiveDeepLink(uri);
        }
    }
}
