/*
 * Backs a confirmation screen shown after automatic payment setup. Init reads an optional bool
 * from the navigation data to choose between the enrollment and update messages, then sets the
 * page state to None. The done command pops two view models off the navigation stack.
 * IsForEnrollment raises change notices for itself and for the derived ConfirmationMessage, so
 * bound text refreshes.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Converters;
using ReactiveUI;
using System.Reactive;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;

public class AutomaticConfirmationViewModel : BaseViewModel
{
    private bool _isForEnrollment;
    public bool IsForEnrollment
    {
        get => _isForEnrollment;
        set
        {
            if (_isForEnrollment == value) return;
            _isForEnrollment = value;
            // ConfirmationMessage has no backing field, so its change notice must be raised here
            // whenever the flag changes.
            this.RaisePropertyChanged(nameof(ConfirmationMessage));
            this.RaisePropertyChanged(nameof(IsForEnrollment));
        }
    }

    private ReactiveCommand<Unit, Unit> _onDoneCommand;

    public ReactiveCommand<Unit, Unit> OnDoneCommand
    {
        get => _onDoneCommand;
        set
        {
            if (Equals(_onDoneCommand, value))
            {
                return;
            }

            _onDoneCommand = value;
            this.RaisePropertyChanged(nameof(OnDoneCommand));
        }
    }

    public AutomaticConfirmationViewModel(IFeatureChecker f,
        ILoggingService l,
        IEssentialsWrapper essentials,
        IPopUpHelper p,
        INavigationService n,
        IMessagingCenterWrapper m,
        IConnectivityChecks c) : base(l, essentials, p, n, m, c)
    {
        OnDoneCommand = ReactiveCommand.CreateFromTask(NavigateToPaymentsScreen);
    }

    public override async Task Init(NavModel? initData)
    {
        await base.Init(initData);
        // Only a boxed bool in Data sets the flag; a null initData or any other data type leaves
        // it false, which gives the update message.
        if (initData is { Data: bool })
        {
            IsForEnrollment = (bool)initData.Data;
        }
        PageState = LayoutState.None;
    }

    public string ConfirmationMessage
    {
        get
        {
            if (IsForEnrollment)
            {
                return "Automatic Payment enrollment has been completed successfully!";
            }
            return "Automatic Payment method has been successfully updated.";
        }
    }

    private async Task NavigateToPaymentsScreen()
    {
        // Popping twice removes this confirmation and the page beneath it; the second pop starts
        // only after the first completes.
        await _navigationService.PopViewModel();
        await _navigationService.PopViewModel();
    }
}
