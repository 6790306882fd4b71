/*
 * Drives the automatic payments page: it loads recent payment history, an optional payment
 * schedule and the policy's autopay flags, and turns them into the visibility of the Pay Now,
 * Enroll Now and Manage buttons. Loading runs from ViewIsAppearing and the retry command through
 * LoadPageData, which sets PageState to None on success or Error on any exception. A reactive
 * trigger over the billing, renewal billing and reinstatement details recomputes Pay Now
 * visibility and, when anything is due, refetches autopay details. Commands hand off to the
 * payment flow service, the autopay enrollment validation service or navigation to the manage
 * screen.
 */
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Maui;
using ReactiveUI;
using SyleVel.D2CPlatform.Models.Enums;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;
using SyleVel.D2CPlatform.MobileApps.Core.Controls.ViewModels;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Schedule;
using CommunityToolkit.Maui.Converters;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using CommunityToolkit.Mvvm.Messaging;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments.PaymentService;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;

public class AutomaticPaymentsViewModel : PolicyBaseViewModel
{
    public Command PageRetryCommand { get; }

    [Reactive] public ReactiveCommand<Unit, Unit> PayNowCommand { get; set; }

    [Reactive] public ReactiveCommand<Unit, Unit> EnrollNowCommand { get; set; }

    [Reactive] public ReactiveCommand<Unit, Unit> ManageEnrollCommand { get; set; }

    [Reactive] public RecentPaymentsListViewModel RecentPayments { get; set; }

    [Reactive] public bool PaynowIsVisible { get; set; }

    [Reactive] public bool EnrollNowIsVisible { get; set; }

    [Reactive] public bool ManageEnrollIsVisible { get; set; }

    /// <summary>
    /// True only when the current BillingDetails has a MinimumAmountDue above zero; a null
    /// BillingDetails gives false. It is passed to the enrollment check in ExecuteEnrollNowCommand.
    /// </summary>
    [Reactive] public bool HasOutstandingBalance { get; set; }

    /// <summary>
    /// Current-term billing details read from the session at the end of LoadAutoPayDetails; this
    /// copy, not BillingDetails, is what the payment flow receives.
    /// </summary>
    [Reactive] public BillingDetailsModel AutoPayBillingDetails { get; set; }
    
    [Reactive] public bool IsAutomaticPayment { get; set; }

    [Reactive] public bool IsLoadingInstallments { get; set; }

    [Reactive] public bool IsPaymentScheduleAvailable { get; set; }

    /// <summary>
    /// Set by an AutoPayMessage carrying "RemoveAutoPayCompleted" and cleared again when the view
    /// disappears.
    /// </summary>
    [Reactive] public bool IsRemoveAutoPayCompleted { get; set; }

    [Reactive] public string EfectiveDate { get; set; }

    [Reactive] public List<ScheduledInstallmentModel> ScheduledInstallmentItems { get; set; }


    private readonly IPaymentFlowService _paymentFlowService;
    private readonly IAutoPayEnrollmentValidationService _autoPayEnrollmentValidationService;

    public AutomaticPaymentsViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p,
        INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc,
        IPaymentFlowService pfs) :base(l, essentials, p, n, m, c, idc)
    {
        _paymentFlowService = pfs;
        PayNowCommand = ReactiveCommand.CreateFromTask(ExecutePayNowCommand);
        EnrollNowCommand = ReactiveCommand.CreateFromTask(ExecuteEnrollNowCommand);
        // Retry reruns the whole page load, including the handling that sets PageState to None or
        // Error.
        PageRetryCommand = new Command(async () => { await LoadPageData(); });
        ManageEnrollCommand = ReactiveCommand.CreateFromTask(ExecuteManageEnrollCommand);
        
        _autoPayEnrollmentValidationService = Service<IAutoPayEnrollmentValidationService>();

      // Only the exact value "RemoveAutoPayCompleted" sets the flag; any other message value is
      // ignored.
      CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Register<AutoPayMessage>(this, (r, a) =>
        {
            if (a.Value == "RemoveAutoPayCompleted")
            {
                IsRemoveAutoPayCompleted = true;
            }
        }); 
        // Triggers are wired last because WhenAny emits the current values as soon as it is
        // subscribed, so the handler runs once here with whatever the base constructor left in
        // place.
        CreateReactiveTriggers();
    }

    private void CreateReactiveTriggers()
    {
        this
            .WhenAny(x => x.BillingDetails, x => x.RenewalBillingDetails, x => x.ReinstatementDetails,
                (a, b, c) => new Tuple<BillingDetailsModel, BillingDetailsModel, ReinstatementDetailsModel>(a.Value, b.Value, c.Value))
            .Subscribe(async values =>
            {
                // Null details count as nothing due. Example: reinstatement amount 50, IsEligible
                // false and outstanding balance 0 sets Pay Now true, flips it to false and leaves
                // it false; with an outstanding balance of 20 it ends true again. When nothing is
                // due, PaynowIsVisible is not touched and keeps its last value.
                if ((values.Item1?.AmountDue > 0) || (values.Item2?.AmountDue > 0) ||
                    (values.Item3?.AmountDueToReinstate > 0) || (values.Item3?.OutstandingBalance > 0))
                {
                    PaynowIsVisible = true;
                    if (values.Item3?.AmountDueToReinstate > 0)
                    {
                        if (values.Item3?.IsEligible == false)
                            PaynowIsVisible = !PaynowIsVisible;
                    }

                    if (values.Item3?.OutstandingBalance > 0)
                        PaynowIsVisible = true;

                    // Autopay details are refetched only when something is due. Otherwise the
                    // enrollment buttons keep their previous state. A failed refetch shows the error
                    // layout, as a failed page load does.
                    try
                    {
                        await LoadAutoPayDetails();
                    }
                    catch (Exception ex)
                    {
                        PageState = LayoutState.Error;
                        LoggingService.LogException(ex);
                    }
                }

                // Computed on every emission, whether or not anything is due.
                HasOutstandingBalance = values.Item1?.MinimumAmountDue > 0;
            });

        // This check runs once, at construction, against whatever Policy holds then; later loads
        // repeat it after Policy is refreshed.
        if (Policy?.Flags?.ShowAsPaidInFull == true)
        {
            NotificationCardIsVisible = PaynowIsVisible = false;
        }
    }

    /// <summary>
    /// The work runs on Task.Run and is not awaited, so LoadPageData moves on to LoadAutoPayDetails
    /// and may set PageState before the schedule arrives.
    /// </summary>
    private void LoadScheduledInstallment()
    {
        // This skips starting a second schedule load while one is already marked as running. The
        // flag is set before the load starts, so a second call right after this one returns.
        if (IsLoadingInstallments)
            return;

        IsLoadingInstallments = true;
        Task.Run(async () =>
        {
            try
            {
                await _stateManagerContainer.Session.GetAsync<AuthenticatedUserModel>("User");
                // An empty billing payment method defaults to "AC". For the "HO" site an empty
                // policy value first falls back to App.BillingDetailsPaymentMethod, then the name
                // is mapped: "EFTCreditCard" becomes "AC", "EFTCheckingSavings" becomes "AS", and
                // anything else, including the "AC" default, becomes an empty string.
                var paymentMethod = string.IsNullOrEmpty(Policy?.BillingDetails?.PaymentMethod)
                    ? "AC"
                    : Policy?.BillingDetails?.PaymentMethod;

                if (Policy.SiteName == "HO")
                {
                    if (string.IsNullOrEmpty(Policy?.BillingDetails?.PaymentMethod) &&
                        !string.IsNullOrEmpty(App.BillingDetailsPaymentMethod))
                    {
                        paymentMethod = App.BillingDetailsPaymentMethod;
                    }

                    paymentMethod = paymentMethod.Equals("EFTCreditCard")
                        ? "AC"
                        : paymentMethod.Equals("EFTCheckingSavings")
                            ? "AS"
                            : string.Empty;
                }

                var scheduledInstallments = await GetPaymentScheduleAsync();

                // Items are replaced only when the schedule has entries; a null or empty result
                // leaves the previous list and availability flag unchanged.
                if (scheduledInstallments?.Count > 0)
                {
                    ScheduledInstallmentItems = scheduledInstallments;
                    IsPaymentScheduleAvailable = true;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged and PageState is not changed, so the rest of the page
                // still shows.
                LoggingService.LogException(ex);
            }
            finally
            {
                // Cleared in finally so a failed load does not block the next attempt.
                IsLoadingInstallments = false;
            }
        });
    }

    private async Task LoadAutoPayDetails()
    {
        // Policy is replaced with a freshly fetched default policy, and every flag below is read
        // from this new value.
        Policy = await _serviceOrchestrator.GetDefaultPolicyAsync();

        if (Policy?.Flags?.ShowAsPaidInFull == true)
        {
            PaynowIsVisible = NotificationCardIsVisible = false;
        }

        //Check if user is Enroll on Auto Pay on BillingDetails
        var enrollAutoPay = Policy?.Flags?.IsEnrolledInAutoPay;
        var canEnrollAutoPay = Policy?.Flags?.CanEnrollInAutoPay;
        var canChangeAutoPay = Policy?.Flags?.CanChangeAutoPay;

        IsAutomaticPayment = enrollAutoPay ?? false;

        // Only show the CTA if CanEnrollInAutoPay = true and AmountDue > 0
        if (canEnrollAutoPay == true && !IsAutomaticPayment &&
            BillingDetails is { HasAmountDue: true } &&
            BillingDetails?.AmountDue > 0)
        {
            // Besides the flags named above, this also needs the user not to be enrolled already
            // and HasAmountDue to be true; with AmountDue 0 Enroll Now stays hidden even if the
            // other checks pass.
            EnrollNowIsVisible = true;
        }
        else
        {
            EnrollNowIsVisible = false;
        }

        // A null CanChangeAutoPay counts as false and hides Manage.
        if (canChangeAutoPay ?? false)
        {
            ManageEnrollIsVisible = true;
        }
        else
        {
            ManageEnrollIsVisible = false;
        }

        // Formatted as start and end date joined by " - "; a missing date leaves its side of the
        // separator empty.
        EfectiveDate = $"{Policy?.EffectiveDate?.ToString("MM/dd/yyyy")} - {Policy?.ExpirationDate?.ToString("MM/dd/yyyy")}";

        AutoPayBillingDetails =
            await _stateManagerContainer.Session.GetAsync<BillingDetailsModel>(StateKey.BillingDetails(PolicyTerm.Current));
    }

    public override Task Init(NavModel initData)
    {
        // Loading is shown before base initialization; only LoadPageData moves the page out of it.
        PageState = LayoutState.Loading;
        return base.Init(initData);
    }

    public override async void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);
        // The page reloads on every appearance, not only the first; LoadPageData catches its own
        // exceptions, which matters because this handler is async void.
        await LoadPageData();
    }
    
    public override void ViewIsDisappearing(object sender, EventArgs e)
    {
        base.ViewIsDisappearing(sender, e);
        
        if (IsRemoveAutoPayCompleted)
        {
            IsRemoveAutoPayCompleted = false;
            
        }
    }

    private async Task LoadPageData()
    {
        try
        {
            await Task.Run(async () =>
            {
                // Blocks a thread-pool thread for half a second before fetching; the UI thread is
                // not held.
                System.Threading.Thread.Sleep(500);

                // History is keyed by the policy number held before LoadAutoPayDetails refreshes
                // Policy.
                var paymentHistory = await _networkCache.GetPaymentHistoryAsync(Policy?.PolicyNumber);

                if (paymentHistory.Successful)
                {
                    // A new list view model is built only on a successful fetch; otherwise the
                    // previous RecentPayments stays.
                    RecentPayments = new RecentPaymentsListViewModel(Policy);
                    RecentPayments.GetCurrentPaymentHistoryData(paymentHistory.Items.ToList());
                }

                if (Policy?.Flags?.ShowAsPaidInFull == true)
                {
                    NotificationCardIsVisible = PaynowIsVisible = false;
                }
            });

            // The schedule is loaded only when the "EnablePaymentSchedule" feature flag is on.
            var isPaymentScheduleEnabled = await FeatureManager.IsEnabledAsync("EnablePaymentSchedule");
            if (isPaymentScheduleEnabled)
                LoadScheduledInstallment();

            await LoadAutoPayDetails();
            
            // Reached only when history, the feature check and the autopay details all complete
            // without throwing; the unawaited schedule load cannot fail this.
            PageState = LayoutState.None;
        }
        catch (Exception ex)
        {
            PageState = LayoutState.Error;
            LoggingService.LogException(ex);
        }
    }

    private async Task ExecutePayNowCommand()
    {
        LoggingService.LogEvent(LogEventNames.Payments_Pay_Now_Click);
        await ExecutePaymentFlowAsync();
    }

    private async Task ExecuteEnrollNowCommand()
    {
        // BillingDetails is reread from the session for the current term before the check; because
        // the reactive trigger observes BillingDetails, a changed value also reruns the visibility
        // logic.
        BillingDetails = await _stateManagerContainer.Session.GetAsync<BillingDetailsModel>(StateKey.BillingDetails(PolicyTerm.Current));

        await _autoPayEnrollmentValidationService.CheckAndEnrollInAutoPay(HasOutstandingBalance, BillingDetails);        
    }

    private async Task ExecuteManageEnrollCommand()
    {
        // The current Policy is passed on so the manage screen works on the same policy.
        await _navigationService.PushViewModel<ManageAutomaticPaymentsViewModel>(new NavModel 
        {
           Policy = Policy
        },true, false);
    }

    private async Task ExecutePaymentFlowAsync()
    {
        // Passes AutoPayBillingDetails for the current term alongside the renewal details and the
        // renewal availability flag.
        await _paymentFlowService.ExecutePaymentFlow(
            ReinstatementDetails,
            CurrentTerm,
            RenewalTerm,
            AutoPayBillingDetails,
            RenewalBillingDetails,
            IsRenewalAvailable
        );
    }
}
