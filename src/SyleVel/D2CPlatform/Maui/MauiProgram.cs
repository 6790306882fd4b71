using System.IO;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Services.Adapters;
using Stubs;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Options;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments.PaymentService;

namespace SyleVel.D2CPlatform.Maui
{
    public static class MauiProgram
    {
        /// <summary>
        /// Settings come from the embedded appsettings.json, overridden by D2C_ environment
        /// variables (D2C_FeatureFlags__RoadsideDay2=false).
        /// </summary>
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();

            var assembly = typeof(App).Assembly;
            var json = new MemoryStream();
            // Single throws unless exactly one resource name ends with ".appsettings.json"; the
            // copy into memory outlives the disposed resource stream.
            using (var resource = assembly.GetManifestResourceStream(assembly.GetManifestResourceNames().Single(n => n.EndsWith(".appsettings.json"))))
            {
                resource.CopyTo(json);
            }

            // Rewound so the JSON provider reads the copied bytes from the start.
            json.Position = 0;
            var configuration = builder.Configuration;
            // Environment variables are added last, so they win; the prefix is stripped and "__"
            // becomes a section separator, turning D2C_FeatureFlags__RoadsideDay2 into
            // FeatureFlags:RoadsideDay2.
            configuration.AddJsonStream(json).AddEnvironmentVariables("D2C_");

            var services = builder.Services;
            // Registered first, so a later registration here of the same service type is the one
            // GetRequiredService returns.
            services.AddStandIns();
            services.AddSingleton<IConfiguration>(configuration);
            services.Configure<EndpointOptions>(configuration.GetSection("EndpointOptions"));
            services.Configure<ClientInfo>(configuration.GetSection("ClientInfo"));
            // Bound once at startup; the instance does not follow later configuration changes.
            services.AddSingleton<IAppSettings>(configuration.GetSection("AppSettings").Get<AppSettings>());
            services.AddSingleton<NavigationService>();
            // The interface resolves to the same singleton as the concrete type, so App and view
            // models share one navigation state.
            services.AddSingleton<INavigationService>(sp => sp.GetRequiredService<NavigationService>());
            services.AddSingleton<NotificationService>();
            services.AddSingleton<INotificationService>(sp => sp.GetRequiredService<NotificationService>());
            services.AddSingleton<IPopUpHelper, PopUpHelper>();
            services.AddSingleton<ILoggingService, ConsoleLoggingService>();
            services.AddSingleton<IMessagingCenterWrapper, MessagingCenterWrapper>();
            services.AddSingleton<IConnectivityChecks, ConnectivityChecks>();
            services.AddSingleton<ISessionManager, SessionManager>();
            services.AddSingleton<IFeatureChecker, FeatureChecker>();
            services.AddSingleton<IEssentialsWrapper, EssentialsWrapper>();
            services.AddSingleton<IFileService, FileService>();
            services.AddSingleton<IGeoCode, GeoCodeAdapter>();
            services.AddSingleton<IDCardService, IDCardServiceImpl>();
            services.AddSingleton<IMobileAirshipService, MobileAirshipService>();
            services.AddSingleton<IBiometricService, BiometricService>();
            services.AddSingleton<IAutoPayEnrollmentValidationService, AutoPayEnrollmentValidationService>();
            services.AddSingleton<IStoreLocatorService, StoreLocatorService>();
            services.AddSingleton<INetworkCache, NetworkCache>();
            services.AddSingleton<IServiceOrchestrator, ServiceOrchestrator>();
            services.AddSingleton<IPaymentFlowService, PaymentFlowService>();

            // Only this assembly is scanned; transient means each resolution builds a fresh page
            // or view model.
            foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract &&
                (typeof(BaseViewModel).IsAssignableFrom(t) || typeof(Page).IsAssignableFrom(t) || typeof(ContentView).IsAssignableFrom(t))))
            {
                services.AddTransient(type);
            }

            var app = builder.Build();
            App.Services = app.Services;
            return app;
        }
    }
}
