/*
 * Init takes the policy from navigation data, or keeps the base class's, then fills the enrollment
 * text, the current payment method text and the saved methods not marked expired. The preselected
 * method is the policy's autopay method, else the default one, else the first. Confirm enrolls
 * with the selected method and opens the confirmation screen. Remove ends enrollment, broadcasts
 * "RemoveAutoPayCompleted" and pops back. Either failure shows the first server message, or a
 * fallback, in the alert.
 */
using System.Reactive;
using CommunityToolkit.Mvvm.Messaging;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.AutoPay;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;

/// <summary>
/// Sets up automatic payments: shows the policy's enrollment, lists its saved payment methods that
/// have not expired, enrolls with or changes to the chosen one, and removes the enrollment.
/// </summary>
public class ManageAutomaticPaymentsViewModel : PolicyBaseViewModel
{
    [Reactive] public bool IsEnrolled { get; set; }
    [Reactive] public string EnrollmentText { get; set; }
    [Reactive] public string PaymentMethodText { get; set; }
    [Reactive] public List<PaymentMethodModel> PaymentMethods { get; set; }
    [Reactive] public PaymentMethodModel SelectedPaymentMethod { get; set; }

    public ReactiveCommand<Unit, Unit> RemoveAutoPayCommand { get; }
    public ReactiveCommand<PaymentMethodModel, Unit> PaymentSelectedCommand { get; }
    public ReactiveCommand<Unit, Unit> ConfirmCommand { get; }

    public ManageAutomaticPaymentsViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        Title = "Manage Automatic Payments";
        RemoveAutoPayCommand = ReactiveCommand.CreateFromTask(RemoveAutoPayAsync);
        // Only records the choice; nothing is sent until ConfirmCommand runs.
        PaymentSelectedCommand = ReactiveCommand.Create<PaymentMethodModel>(m => SelectedPaymentMethod = m);
        ConfirmCommand = ReactiveCommand.CreateFromTask(ConfirmAsync);
    }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        if (initData?.Policy is PolicyModel policy)
        {
            Policy = policy;
        }

        // A missing policy or missing flags count as not enrolled.
        IsEnrolled = Policy?.Flags?.IsEnrolledInAutoPay == true;
        EnrollmentText = IsEnrolled ? "You are enrolled in automatic payments." : "You are not enrolled in automatic payments.";
        // Falls back to the base BillingDetails when the policy has none.
        PaymentMethodText = (Policy?.BillingDetails ?? BillingDetails)?.PaymentMethod;
        // Saved methods are looked up by the root policy number.
        var methods = await Service<IPaymentMethodsService>().GetSavedPaymentMethodsAsync(Policy?.GetRootPolicyNumber());
        // Methods whose IsExpired is null are kept along with false. PaymentMethods is null when
        // the response or its Items is null.
        PaymentMethods = methods?.Items?.Where(m => m.IsExpired != true).ToList();
        // Equals decides the autopay match. When nothing matches and no method is default, the
        // first is picked; an empty or null list leaves the selection null.
        SelectedPaymentMethod = PaymentMethods?.FirstOrDefault(m => m.Equals(Policy?.BillingDetails?.AutoPayMethod))
            ?? PaymentMethods?.FirstOrDefault(m => m.SetAsDefault) ?? PaymentMethods?.FirstOrDefault();
    }

    private async Task ConfirmAsync()
    {
        // Enrolling again with another method changes the method of an existing enrollment.
        var response = await Service<IAutoPayService>().EnrollAsync(Policy, SelectedPaymentMethod);
        if (response?.Successful != true)
        {
            AlertMessage = response?.Messages?.FirstOrDefault() ?? "Automatic payments could not be set up.";
            ShowAlertMessage = true;
            return;
        }

        // Data is true when the policy was not enrolled as the screen loaded.
        await _navigationService.PushViewModel<AutomaticConfirmationViewModel>(new NavModel { Data = !IsEnrolled });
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

        // Sent before the pop, so listeners receive it while this screen is still on the stack.
        WeakReferenceMessenger.Default.Send(new AutoPayMessage("RemoveAutoPayCompleted"));
        await _navigationService.PopViewModel();
    }
}
