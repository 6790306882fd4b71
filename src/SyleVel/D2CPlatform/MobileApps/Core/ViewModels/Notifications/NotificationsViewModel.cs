/*
 * Backs the notifications list page. Init copies the notification service's current items into a
 * fresh ObservableCollection. Because ToList takes a snapshot, items the service adds later appear
 * only after Init runs again. The edit command flips Editable. The detail command receives the
 * tapped NotificationModel and either opens the detail page for it or runs its action directly.
 */
using System.Collections.ObjectModel;
using Microsoft.Maui.Graphics;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Linq;
using System.Reactive;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Notifications;

public class NotificationsViewModel : PolicyBaseViewModel
{
    #region Constructor

    public NotificationsViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        // Starts with an empty collection so bindings have a non-null list before Init replaces
        // it.
        Notifications = new ObservableCollection<global::Services.Models.NotificationModel>();

        EditNotificationsCommand = ReactiveCommand.Create(() =>
        {
            Editable = !Editable;
        });

        // The command parameter is the tapped notification, passed straight through to
        // GoNotificationDetail.
        NotificationDetailCommand = ReactiveCommand.CreateFromTask<global::Services.Models.NotificationModel>(GoNotificationDetail);
    }

    #endregion

    #region Properties
    [Reactive]
    public bool Editable
    {
        get => editable;
        set
        {
            if (editable == value) return;
            
            this.RaiseAndSetIfChanged(ref editable, value);
            RaisePropertyChanged(nameof(Editable));
        }
    }

    [Reactive]
    public ObservableCollection<global::Services.Models.NotificationModel> Notifications
    {
        get => notifications;
        set
        {
            if (Equals(notifications, value)) return;
            
            this.RaiseAndSetIfChanged(ref notifications, value);
            RaisePropertyChanged(nameof(Notifications));
        }
    }

    public ReactiveCommand<Unit, Unit> EditNotificationsCommand
    {
        get => editNotificationsCommand;
        set
        {
            if (Equals(editNotificationsCommand, value)) return;
            
            editNotificationsCommand = value;
            RaisePropertyChanged(nameof(EditNotificationsCommand));
        }
    }

    public ReactiveCommand<global::Services.Models.NotificationModel, Unit> NotificationDetailCommand
    {
        get => notificationDetailCommand;
        set
        {
            if (Equals(notificationDetailCommand, value)) return;

            notificationDetailCommand = value;
            RaisePropertyChanged(nameof(NotificationDetailCommand));
        }
    }

    #endregion

    #region Backing Fields

    private ReactiveCommand<Unit, Unit> editNotificationsCommand;
    private ReactiveCommand<global::Services.Models.NotificationModel, Unit> notificationDetailCommand;
    private bool editable;
    private ObservableCollection<global::Services.Models.NotificationModel> notifications;

    #endregion

    #region Methods

    void TapEdit()
    {
        Editable = !Editable;
    }
    
    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        // Assigning a new collection, rather than refilling the old one, raises a change for
        // Notifications itself so the list rebinds.
        this.Notifications = new ObservableCollection<global::Services.Models.NotificationModel>(_notificationService.Notifications.ToList());
    }

    /// <summary>
    /// Routing depends on both fields. With a CTA and GoToDetail true, the detail page opens and
    /// its own command later runs the CTA. With a CTA and GoToDetail false, the CTA runs at once.
    /// With no CTA, nothing happens even if GoToDetail is true.
    /// </summary>
    private async Task GoNotificationDetail(global::Services.Models.NotificationModel notification)
    {
        if (notification.CTA != null && notification.GoToDetail)
        {
            await _navigationService.PushViewModel<NotificationDetailViewModel>(notification);
        }
        else if (notification.CTA != null)
        {
            notification.CTA.Invoke();
        }
    }

    #endregion
}
