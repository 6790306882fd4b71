using System.Reactive;
using CommunityToolkit.Mvvm.Messaging;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.AutoPay;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;

/// <summary>
/// Shows the policy's automatic payment enrollment and removes it.
/// </summary>
public class ManageAutomaticPaymentsViewModel : PolicyBaseViewModel
{
    [Reactive] public bool IsEnrolled { get; set; }
    [Reactive] public string EnrollmentText { get; set; }
    [Reactive] public string PaymentMethodText { get; set; }

    public ReactiveCommand<Unit, Unit> RemoveAutoPayCommand { get; }

    public ManageAutomaticPaymentsViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        Title = "Manage Automatic Payments";
        RemoveAutoPayCommand = ReactiveCommand.CreateFromTask(RemoveAutoPayAsync);
    }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        if (initData?.Policy is PolicyModel policy)
        {
            Policy = policy;
        }

        IsEnrolled = Policy?.Flags?.IsEnrolledInAutoPay == true;
        EnrollmentText = IsEnrolled ? "You are enrolled in automatic payments." : "You are not enrolled in automatic payments.";
        PaymentMethodText = (Policy?.BillingDetails ?? BillingDetails)?.PaymentMethod;
    }

    private async Task RemoveAutoPayAsync()
    {
        var response = await Service<IAutoPayService>().RemoveAsync(Policy);
        if (response?.Successful != true)
        {
            AlertMessage = response?.Messages?.FirstOrDefault() ?? "Automatic payments could not be removed.";
            ShowAlertMessage = true;
            return;
        }

        WeakReferenceMessenger.Default.Send(new AutoPayMessage("RemoveAutoPayCompleted"));
        await _navigationService.PopViewModel();
    }
}
