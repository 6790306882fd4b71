/*
 * Base for notification cards. It holds the text, icon and button settings that a card view binds
 * to, and resolves shared app services when it is constructed. The button command wraps
 * ButtonAction, so derived cards set the action rather than the command. Change notifications for
 * the properties come from the AddINotifyPropertyChangedInterface attribute.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Factories;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;
using SyleVel.D2CPlatform.Maui;
using PropertyChanged;

namespace SyleVel.D2CPlatform.MobileApps.Core.Views.ContentViews.Models;

[AddINotifyPropertyChangedInterface]
public abstract class NotificationCardModel : NotificationCardFactory.INotificationCard
{
    public readonly StateManagerContainer _stateManagerContainer;
    public readonly INavigationService _navigationService;
    public readonly IEssentialsWrapper _essentialsService;
    public readonly IPopUpHelper _popupHelper;
    public readonly IReinstatementDetailsService _reinstatementDetailsService;

    #region Properties
    public string Title { get; set; }
    public string SubHeader { get; set; }
    public string Description { get; set; }
    public string FAImage { get; set; }
    public string ButtonTitle { get; set; }
    public Action? ButtonAction { get; set; }
    public ButtonType ButtonType { get; set; }
    public bool UseFA { get; set; }
    public bool HideButton { get; set; }
    public bool IsPhoneNumberVisible { get; set; }
    public bool IsButtonVisible { get; set; }

    public NotificationType CardType { get; set; }

    // Don't set! Set event handler instead
    public ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ButtonCommand { get; set; }
    #endregion

    #region Services
    /// <summary>
    /// Reads App.Settings on every access instead of caching the value.
    /// </summary>
    public IAppSettings AppSettings
    {
        get => App.Settings;
    }
    #endregion

    public NotificationCardModel()
    {
        // Services are fetched from App.Services, so it must be built before any card is created.
        // GetService returns null for a type that is not registered.
        _stateManagerContainer = App.Services.GetService<StateManagerContainer>();
        _essentialsService = App.Services.GetService<IEssentialsWrapper>();
        _popupHelper = App.Services.GetService<IPopUpHelper>();
        _navigationService = App.Services.GetService<INavigationService>();
        _reinstatementDetailsService = App.Services.GetService<IReinstatementDetailsService>();

        // The lambda reads ButtonAction when the command executes, so an action assigned after
        // construction still runs. A null action makes the command do nothing.
        ButtonCommand = ReactiveUI.ReactiveCommand.Create(() => { ButtonAction?.Invoke(); });
    }

    /// <summary>
    /// Returns this same instance, not a copy.
    /// </summary>
    public NotificationCardModel GetCard()
    {
        return this;
    }
}
