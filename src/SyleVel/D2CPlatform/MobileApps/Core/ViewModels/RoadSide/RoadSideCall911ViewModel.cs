/*
 * Backs the roadside 911 screen. PlaceCallCommand dials 911 through the essentials wrapper
 * inherited from the base class. OnCancelCommand is a bindable property that raises a change
 * notification when it is assigned a new command.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using ReactiveUI;
using System.Reactive;
using Microsoft.Maui.Controls;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;
using System.Windows.Input;
using SyleVel.D2CPlatform.MobileApps.Core.Services;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

public class RoadSideCall911ViewModel : PolicyBaseViewModel
{
    #region --Declarations--
    private ReactiveCommand<Unit, Unit> _onCancelCommand;
    private ICommand _placeCallCommand;

    /// <summary>
    /// Assigning the same command again raises no change notification.
    /// </summary>
    public ReactiveCommand<Unit, Unit> OnCancelCommand
    {
        get => _onCancelCommand;
        set
        {
            if (Equals(_onCancelCommand, value))
            {
                return;
            }

            _onCancelCommand = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Created on first read and reused after that, so every binding gets the same command
    /// instance.
    /// </summary>
    public ICommand PlaceCallCommand => _placeCallCommand ??= new Command(ExecutePlaceCallCommand);
    public readonly IEssentialsWrapper _essentialsService;
    #endregion

    #region --Constructor(s)--
    public RoadSideCall911ViewModel
    (
        ILoggingService l,
        IEssentialsWrapper essentials,
        IPopUpHelper p,
        INavigationService n,
        IMessagingCenterWrapper m,
        IConnectivityChecks c,
        IDCardService idc
    )
        : base(l, essentials, p, n, m, c, idc)
    {
        _essentialsService = Service<IEssentialsWrapper>();
    }
    #endregion

    #region --Commands Methods--
    /// <summary>
    /// Places the call through the base class's _essentials field, not the _essentialsService field
    /// resolved in the constructor.
    /// </summary>
    private async void ExecutePlaceCallCommand() => _essentials.PlacePhoneCall("911");
    #endregion
}
