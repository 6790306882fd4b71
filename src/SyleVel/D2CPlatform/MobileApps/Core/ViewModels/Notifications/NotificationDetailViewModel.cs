/*
 * Shows one notification passed in the navigation data and lets the user run its call-to-action.
 * Init finishes base initialisation first, then stores the notification and turns on
 * IsActionAvailable only when a CTA delegate exists. The command invokes that same delegate on
 * demand.
 */
using Services.Models;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Notifications;

public class NotificationDetailViewModel : BaseViewModel
{
    #region Constructor

    public NotificationDetailViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c) : base(l, essentials, p, n, m, c)
    {
        NotificationCommand = ReactiveCommand.Create(() =>
        {
            // The null-conditional chain makes the command a no-op when no notification has been
            // set or it has no CTA.
            Notification?.CTA?.Invoke();
        });
        
        HeaderHeightPercent = 19;
    }

    #endregion

    #region Properties


    public ReactiveCommand<Unit, Unit> NotificationCommand
    {
        get => notificationCommand;
        set
        {
            if (Equals(notificationCommand, value)) return;
            
            notificationCommand = value;
            RaisePropertyChanged(nameof(NotificationCommand));
        }
    }

    [Reactive]
    public NotificationModel Notification
    {
        get => notification;
        set
        {
            if (Equals(notification, value)) return;
            
            this.RaiseAndSetIfChanged(ref notification, value);
            RaisePropertyChanged(nameof(Notification));
        }
    }

    [Reactive]
    public bool IsActionAvailable
    {
        get => isActionAvailable;
        set
        {
            if (isActionAvailable == value) return;
            
            this.RaiseAndSetIfChanged(ref isActionAvailable, value);
            RaisePropertyChanged(nameof(IsActionAvailable));
        }
    }

    #endregion

    #region Backing Fields

    private ReactiveCommand<Unit, Unit> notificationCommand;
    private NotificationModel notification;
    private bool isActionAvailable;

    #endregion

    #region Overrides

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        // A direct cast: null data gives a null Notification, while data of another type throws
        // InvalidCastException.
        Notification = (NotificationModel)initData.Data;

        // Without a CTA, IsActionAvailable keeps its default false, which the view can bind to in
        // order to hide the action.
        if (Notification?.CTA != null)
        {
            IsActionAvailable = true;
        }
    }

    #endregion
}
