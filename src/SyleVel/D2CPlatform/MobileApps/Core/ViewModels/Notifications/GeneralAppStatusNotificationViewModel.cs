/*
 * Drives an app-status notice page that can report that the service is down or that an app update
 * is needed. Init reads a reason string from the navigation data. That string sets two flags that
 * choose which update messages show, and the down message is built from a resource string and the
 * brand name. The three commands open the platform's app store listing, open the e-service site in
 * a browser, or leave the page. Endpoint URLs come from EndpointOptions, which the constructor
 * reads once. Each command builds its Uri only when it runs, so a missing or non-absolute option
 * value throws at that point rather than when the page is built.
 */
using Microsoft.Maui.Devices;
using Microsoft.Extensions.Options;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Options;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Notifications;

public class GeneralAppStatusNotificationViewModel : BaseViewModel
{
    #region Constructor

    private readonly IEssentialsWrapper _essentials;
    private readonly EndpointOptions _endpoints;

    public GeneralAppStatusNotificationViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c) : base(l, essentials, p, n, m, c)
    {
        _essentials = essentials;
        // Resolved once here, so later changes to the options are not seen by this instance.
        _endpoints = Service<IOptions<EndpointOptions>>().Value;

        NavigateToSiteCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // Every platform other than iOS, including Android and Windows, gets the Google store
            // URL.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await _essentials.OpenBrowser(new Uri(_endpoints.AppleStoreDA));
            }
            else
            {
                await _essentials.OpenBrowser(new Uri(_endpoints.GoogleStoreDA));
            }
        });

        NavigateToEServiceCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            await _essentials.OpenBrowser(new Uri(_endpoints.EService));
        });

        CloseCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            // Leaves this page through the shared navigation service from the base class.
            await _navigationService.PopViewModel(true);
        });
    }

    #endregion

    #region Properties

    public bool ShowAppUpdateNotification
    {
        get => showAppUpdateNotification;
        set
        {
            // Skipping equal values avoids raising change notifications that would re-render the
            // view for nothing.
            if (showAppUpdateNotification == value) return;

            showAppUpdateNotification = value;
            RaisePropertyChanged(nameof(ShowAppUpdateNotification));
        }
    }

    public bool ShowAppUpdateNotRequiredNotification
    {
        get => showAppUpdateNotRequiredNotification;
        set
        {
            if (showAppUpdateNotRequiredNotification == value) return;

            showAppUpdateNotRequiredNotification = value;
            RaisePropertyChanged(nameof(ShowAppUpdateNotRequiredNotification));
        }
    }

    public ReactiveCommand<Unit, Unit> NavigateToSiteCommand
    {
        get => navigateToSiteCommand;
        set
        {
            if (Equals(navigateToSiteCommand, value)) return;
            
            navigateToSiteCommand = value;
            RaisePropertyChanged(nameof(NavigateToSiteCommand));
        }
    }

    public ReactiveCommand<Unit, Unit> NavigateToEServiceCommand
    {
        get => navigateToEServiceCommand;
        set
        {
            if (Equals(navigateToEServiceCommand, value)) return;
            
            navigateToEServiceCommand = value;
            RaisePropertyChanged(nameof(NavigateToEServiceCommand));
        }
    }

    public ReactiveCommand<Unit, Unit> CloseCommand
    {
        get => closeCommand;
        set
        {
            if (Equals(closeCommand, value)) return;

            closeCommand = value;
            RaisePropertyChanged(nameof(CloseCommand));
        }
    }
    
    [Reactive]
    public string DownMessage
    {
        get => downMessage;
        set
        {
            // Ordinal comparison, so a message differing only in letter case still counts as a
            // change.
            if (string.Equals(downMessage, value, StringComparison.Ordinal)) return;
            this.RaiseAndSetIfChanged(ref downMessage, value);
            RaisePropertyChanged(nameof(DownMessage));
        }
    }

    #endregion

    #region Backing Fields

    private bool showAppUpdateNotification;
    private bool showAppUpdateNotRequiredNotification;
    private ReactiveCommand<Unit, Unit> navigateToSiteCommand;
    private ReactiveCommand<Unit, Unit> navigateToEServiceCommand;
    private ReactiveCommand<Unit, Unit> closeCommand;
    private string downMessage;

    #endregion

    public override async Task Init(NavModel initData)
    {
        var notificationReason = initData.Data as string;

        // Contains and string.Equals are both ordinal and case-sensitive. For "UpdateNotRequired"
        // both flags become true; "UpdateRequired" sets only ShowAppUpdateNotification; a reason
        // without "Update", such as "Down", leaves both false. The flags are only ever set to true
        // here, never cleared.
        if (notificationReason.Contains("Update"))
        {
            ShowAppUpdateNotification = true;
            if (string.Equals(notificationReason, "UpdateNotRequired"))
            {
                ShowAppUpdateNotRequiredNotification = true;
            }
        }

        // The brand name fills the first format placeholder of the AppDownMessage resource. This
        // is set whatever the reason is.
        DownMessage = string.Format(AppResources.AppDownMessage, App.Settings.BrandName);
        // Base initialisation runs after the flags and message are set, so anything it triggers
        // already sees them.
        await base.Init(initData);
    }
}
