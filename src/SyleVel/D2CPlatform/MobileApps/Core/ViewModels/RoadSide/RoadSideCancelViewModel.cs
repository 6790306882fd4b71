/*
 * Backs the roadside cancel screen. OnCancelCommand, created in the constructor, runs
 * ExecuteCancelAsync. That method pops pages within the current tab back to the RoadSideViewModel
 * page, leaving the user at the start of the roadside flow.
 */
using System;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using ReactiveUI;
using System.Reactive;
using SyleVel.D2CPlatform.MobileApps.Core.Services;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

public class RoadSideCancelViewModel : PolicyBaseViewModel
{
    #region --Declarations--
    private ReactiveCommand<Unit, Unit> _onCancelCommand;

    /// <summary>
    /// The setter raises a change notification only when a different command is assigned.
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

    #endregion

    #region --Constructor(s)--
    public RoadSideCancelViewModel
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
        OnCancelCommand = ReactiveCommand.CreateFromTask(ExecuteCancelAsync);

    }
    #endregion

    #region --Commands Methods--
    /// <summary>
    /// Pages above RoadSideViewModel in the current tab's stack are removed. The pop is awaited, so
    /// the command finishes only once navigation completes.
    /// </summary>
    private async Task ExecuteCancelAsync()
    {
        await _navigationService.PopPagesBackToViewModelFromWithinTab<RoadSideViewModel>();
    }
    #endregion
}
