/*
 * Backs a payments screen for a policy. It loads recent payment history, billing and auto-pay
 * details and, when a feature flag is on, an installment schedule, then decides whether the Pay
 * Now button and the notification card are shown. Loading starts in ViewIsAppearing or the retry
 * command and runs through LoadPageData and then LoadAutoPayDetails, which may start
 * LoadScheduledInstallment as background work that is not awaited. A reactive subscription on the
 * inherited billing, renewal and reinstatement details sets the button state whenever any of them
 * changes, and several later loading steps can turn it off again. Pay Now hands the inherited
 * policy state to the payment flow service.
 */
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using SyleVel.D2CPlatform.MobileApps.Core.Controls.ViewModels;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments.PaymentService;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Models.Enums;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.History;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Schedule;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments
{
    public partial class PaymentsViewModel : PolicyBaseViewModel
    {
        /// <summary>
        /// Set once in the constructor and used only when Pay Now runs, to receive the inherited
        /// reinstatement, term and billing state.
        /// </summary>
        private readonly IPaymentFlowService _paymentFlowService;
        private ReactiveCommand<Unit, Unit>? _PayNowCommand;

        /// <summary>
        /// Next automatic payment date and amount text, written by LoadAutoPayDetails only when the
        /// policy's payment method counts as automatic.
        /// </summary>
        private DateTime m_AutomaticallyDueDate;
        private string? m_PaymentAmount;
        private bool m_IsAutomaticPayment;

        /// <summary>
        /// Runs the same LoadPageData sequence as the view appearing, so the error layout can offer
        /// a full reload.
        /// </summary>
        public Command PageRetryCommand { get; }

        public ReactiveCommand<Unit, Unit>? PayNowCommand
        {
            get => _PayNowCommand;
            set
            {
                // Assigning an equal command returns early, so no change notification is raised
                // for it.
                if (Equals(_PayNowCommand, value))
                {
                    return;
                }

                _PayNowCommand = value;
                this.RaisePropertyChanged(nameof(PayNowCommand));
            }
        }

        private RecentPaymentsListViewModel? _RecentPayments;
        public RecentPaymentsListViewModel? RecentPayments
        {
            get => _RecentPayments;
            set
            {
                // LoadPageData assigns a new list on each successful history fetch and null on
                // failure; bindings are notified only when the value differs.
                if (Equals(_RecentPayments, value))
                {
                    return;
                }

                _RecentPayments = value;
                this.RaisePropertyChanged(nameof(RecentPayments));
            }
        }

        /// <summary>
        /// The toolkit source generator turns these three fields into HasAmountDue,
        /// PaymentAmountDue and PaymentAmountDueDate properties with change notification; the
        /// messenger handler and both loaders write them.
        /// </summary>
        [ObservableProperty]
        private bool hasAmountDue;

        [ObservableProperty]
        private decimal? paymentAmountDue;

        [ObservableProperty]
        private DateTime? paymentAmountDueDate;

        [ObservableAsProperty]
        public bool IsAutomaticPayment
        {
            get => _isAutomaticPayment;
            set
            {
                if (_isAutomaticPayment == value)
                {
                    return;
                }

                _isAutomaticPayment = value;
                this.RaisePropertyChanged(nameof(IsAutomaticPayment));
            }
        }
        private bool _isAutomaticPayment = false;

        /// <summary>
        /// Starts false and is written by the reactive trigger and by each loader, so whichever
        /// write runs last decides what the user sees.
        /// </summary>
        [Reactive]
        public bool PaynowIsVisible
        {
            get => _paynowIsVisible;
            set
            {
                if (_paynowIsVisible == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _paynowIsVisible, value);
                this.RaisePropertyChanged(nameof(PaynowIsVisible));
            }
        }
        private bool _paynowIsVisible = false;

        /// <summary>
        /// True while a schedule fetch runs; LoadScheduledInstallment uses it as its re-entry guard
        /// and its finally block clears it.
        /// </summary>
        [ObservableAsProperty]
        public bool IsLoadingInstallments
        {
            get => _isLoadingInstallments;
            set
            {
                if (_isLoadingInstallments == value)
                {
                    return;
                }

                _isLoadingInstallments = value;
                this.RaisePropertyChanged(nameof(IsLoadingInstallments));
            }
        }
        private bool _isLoadingInstallments = false;

        [ObservableAsProperty]
        public bool IsPaymentScheduleAvailable
        {
            get => _isPaymentScheduleAvailable;
            set
            {
                if (_isPaymentScheduleAvailable == value)
                {
                    return;
                }

                _isPaymentScheduleAvailable = value;
                this.RaisePropertyChanged(nameof(IsPaymentScheduleAvailable));
            }
        }
        private bool _isPaymentScheduleAvailable = false;

        /// <summary>
        /// Set to true only by the reactive trigger, when the reinstatement outstanding balance is
        /// positive.
        /// </summary>
        [Reactive]
        public bool HasOutstandingBalance
        {
            get => _hasOutstandingBalance;
            set
            {
                if (_hasOutstandingBalance == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _hasOutstandingBalance, value);
                this.RaisePropertyChanged(nameof(HasOutstandingBalance));
            }
        }
        private bool _hasOutstandingBalance = false;

        /// <summary>
        /// Replaced only when a fetch returns at least one item, so an empty result keeps the
        /// previous list.
        /// </summary>
        [Reactive]
        public List<ScheduledInstallmentModel>? ScheduledInstallmentItems
        {
            get => _scheduledInstallmentItems;
            set
            {
                if (Equals(_scheduledInstallmentItems, value))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _scheduledInstallmentItems, value);
                this.RaisePropertyChanged(nameof(ScheduledInstallmentItems));
            }
        }
        private List<ScheduledInstallmentModel>? _scheduledInstallmentItems = null;

        #region Constructor

        public PaymentsViewModel(
            ILoggingService l,
            IEssentialsWrapper essentials,
            IPopUpHelper p,
            INavigationService n,
            IMessagingCenterWrapper m,
            IConnectivityChecks c,
            IDCardService idc,
            IPaymentFlowService pfs) : base(l, essentials, p, n, m, c, idc)
        {
            _paymentFlowService = pfs;

            // Create a parameterless instance of the commands
            PayNowCommand = ReactiveCommand.CreateFromTask(ExecutePayNowCommand);

            // PageRetryCommand
            PageRetryCommand = new Command(async () => await LoadPageData());

            // Registering the msg passed from the base view model (From the MessagingCenter) to create a listener to EventUpdatePage
            if (!WeakReferenceMessenger.Default.IsRegistered<PolicyBaseUpdated>(this))
            {
                // The weak registration lets the view model be collected without unregistering,
                // and the IsRegistered check keeps a second registration for the same message type
                // from throwing. Only the EventUpdatePaymentData value is handled: clearing the
                // amount and date makes the next LoadScheduledInstallment reread billing details
                // from the session store.
                WeakReferenceMessenger.Default.Register<PolicyBaseUpdated>(this, (r, a) =>
                {
                    if (a.Value == "EventUpdatePaymentData")
                    {
                        PaymentAmountDue = null;
                        PaymentAmountDueDate = null;
                    }
                });
            }

            // Logic to trigger if returning from QL.
            CreateReactiveTriggers();
        }

        #endregion

        #region Proper Methods

        /// <summary>
        /// This managers all the ReactiveUI triggers that should happen throughout the ViewModel to update all button visible state.
        /// </summary>
        private void CreateReactiveTriggers()
        {
            //If amount due or amount to reinstate or outstanding balance is greater than zero, the CTG Pay Now button should be displayed.
            this.WhenAny(x => x.BillingDetails, y => y.RenewalBillingDetails,
                                                z => z.ReinstatementDetails,
                                                (a, b, c) => (Billing: a.Value, Renewal: b.Value, ReinstatementDetailsModel: c.Value))
            .Subscribe((values) =>
            {
                // WhenAny emits once on subscription and again whenever any of the three
                // properties changes. When no amount is positive this branch is skipped and the
                // current visibility values are left as they are.
                if ((values.Billing is not null && values.Billing.AmountDue > 0) ||
                    (values.Renewal is not null && values.Renewal.AmountDue > 0) ||
                    (values.ReinstatementDetailsModel is not null && values.ReinstatementDetailsModel.AmountDueToReinstate > 0) ||
                    (values.ReinstatementDetailsModel is not null && values.ReinstatementDetailsModel.OutstandingBalance > 0))
                {
                    PaynowIsVisible = true;

                    // Example: an amount due to reinstate of 50 with IsEligible false hides the
                    // button, but an outstanding balance of 20 in the same details shows it again
                    // below; a null eligibility is not equal to false and leaves the button shown.
                    if (values.ReinstatementDetailsModel?.AmountDueToReinstate > 0)
                    {
                        if (values.ReinstatementDetailsModel?.IsEligible == false)
                        {
                            // The flag is always true at this point, so the toggle sets it to
                            // false.
                            PaynowIsVisible = !PaynowIsVisible;
                        }
                    }

                    if (values.ReinstatementDetailsModel?.OutstandingBalance > 0)
                    {
                        HasOutstandingBalance = true;
                        PaynowIsVisible = true;
                    }

                    // If the policy is paid in full, we should hide the dashboard notification card and hide the paynow button.
                    if (Policy?.Flags != null && Policy.Flags.ShowAsPaidInFull)
                    {
                        // Paid in full overrides every earlier assignment in this handler.
                        NotificationCardIsVisible = PaynowIsVisible = false;
                    }
                }
            });
        }

        private void LoadScheduledInstallment()
        {
            // The session read runs only when the amount or the date is missing, for example after
            // the EventUpdatePaymentData message cleared them. The task is not awaited, so its
            // writes can land before or after the assignments LoadAutoPayDetails makes once this
            // method returns.
            if (PaymentAmountDue == null || PaymentAmountDueDate == null)
            {
                _ = Task.Run(async () =>
                {
                    BillingDetailsModel? billingDetails = await _stateManagerContainer.Session.GetAsync<BillingDetailsModel>(StateKey.BillingDetails(PolicyTerm.Current));

                    if (billingDetails != null)
                    {
                        HasAmountDue = billingDetails.HasAmountDue;
                        // A missing amount or due date is taken as it is, null.
                        PaymentAmountDue = billingDetails.AmountDue;
                        PaymentAmountDueDate = billingDetails.AmountDueDate;

                        // If the policy is paid in full, we should hide the dashboard notification card and hide the paynow button.
                        if (Policy?.Flags != null && Policy.Flags.ShowAsPaidInFull &&
                                billingDetails.AmountDue > 0)
                        {
                            // Example: paid in full with 30 due hides both the card and the
                            // button; without that flag, an amount of 0 or less hides only the
                            // button, and a null amount matches neither branch.
                            NotificationCardIsVisible = PaynowIsVisible = false;
                        }
                        else if (billingDetails.AmountDue <= 0)
                        {
                            PaynowIsVisible = false;
                        }
                    }
                });
            }

            // This guard keeps a second schedule fetch from starting while one is running. The
            // flag is set before the task starts, so a call made right after this one returns.
            if (IsLoadingInstallments)
            {
                return;
            }

            IsLoadingInstallments = true;
            _ = Task.Run(async () =>
            {
                try
                {
                    List<ScheduledInstallmentModel>? scheduleInstallments = await GetPaymentScheduleAsync();
            
                    // A null or empty result leaves the schedule items and the availability flag
                    // unchanged.
                    if (scheduleInstallments?.Count > 0)
                    {
                        ScheduledInstallmentItems = scheduleInstallments;
                        IsPaymentScheduleAvailable = true;
                    }

                }
                catch (Exception ex)
                {
                    // A failure loading the schedule is logged and hides the schedule, so earlier
                    // items are not shown as current. The finally block still clears the loading
                    // flag, so a later call can retry.
                    LoggingService.LogException(ex);
                    IsPaymentScheduleAvailable = false;
                    return;
                }
                finally
                {
                    IsLoadingInstallments = false;
                }
            });
        }

        #endregion

        #region Event Methods
        /// <summary>
        /// Only forwards to the base initialization; data loading happens when the view appears.
        /// </summary>
        public override async Task Init(NavModel initData)
        {
            await base.Init(initData);
        }

        /// <summary>
        /// The view is appearing
        /// </summary>
        public override async void ViewIsAppearing(object sender, EventArgs e)
        {
            // Because this handler is async void, LoadPageData catches its own failures so none
            // escape the event.
            base.ViewIsAppearing(sender, e);
            await LoadPageData();
        }
        private async Task LoadPageData()
        {
            try
            {
                // Loading shows the busy layout; success ends in None, and any exception from the
                // history fetch or the auto-pay step ends in Error.
                PageState = LayoutState.Loading;
                await Task.Run(async () =>
                {
                    // The half-second pause blocks a thread-pool thread inside Task.Run, not the
                    // UI thread.
                    Thread.Sleep(500);
                    // RecentPaymentsList
                    var paymentHistoryData = await _networkCache.GetPaymentHistoryAsync(Policy?.PolicyNumber);
                    // A failed result clears the list so history from an earlier load is not kept
                    // on screen.
                    if (paymentHistoryData.Successful)
                    {
                        RecentPayments = new RecentPaymentsListViewModel(Policy, false);
                        RecentPayments.GetCurrentPaymentHistoryData(paymentHistoryData.Items.ToList());
                    }
                    else
                    {
                        RecentPayments = null;
                    }
                    // If the policy is paid in full, we should hide the dashboard notification card and hide the paynow button.
                    if (Policy?.Flags != null && Policy.Flags.ShowAsPaidInFull)
                    {
                        NotificationCardIsVisible = PaynowIsVisible = false;
                    }
                });

                // Finish
                await LoadAutoPayDetails();
                // Reached only after the auto-pay step completes; schedule work it started in the
                // background may still be running.
                PageState = LayoutState.None;
            }
            catch (Exception ex)
            {
                LoggingService.LogException(ex, showLogToUser: true);
                PageState = LayoutState.Error;
            }
        }

        /// <summary>
        /// Checks to see if the policy is set up for automatic payments.
        /// </summary>
        private async Task LoadAutoPayDetails()
        {
            BillingDetailsModel? policyBillingDetails = Policy.BillingDetails;
            if (policyBillingDetails != null)
            {
                // Because && binds tighter than ||, the brand check applies only to the Auto Pay
                // text, and the four exact codes count as automatic for any brand.
                m_IsAutomaticPayment = (policyBillingDetails.PaymentMethod.Equals("AC")
                                         || policyBillingDetails.PaymentMethod.Equals("AS")
                                         || policyBillingDetails.PaymentMethod.Equals("EFTCreditCard")
                                         || policyBillingDetails.PaymentMethod.Equals("EFTCheckingSavings")
                                         || policyBillingDetails.PaymentMethod.Contains("Auto Pay")
                                                && (App.IsBrandJALTARIX || App.IsBrandDirectAuto));

                // If auto pay then get next payment amount and date
                if (m_IsAutomaticPayment)
                {
                    IsAutomaticPayment = true;

                    // Assume it is the next invoice on the term
                    m_AutomaticallyDueDate = policyBillingDetails.AmountDueDate.GetValueOrDefault();
                    // C2 formats the balance as currency with two decimals using the current
                    // culture.
                    m_PaymentAmount = policyBillingDetails.RemainingBalance?.ToString("C2");

                    List<ScheduledInstallmentModel>? scheduleInstallments = await GetPaymentScheduleAsync();

                    if (scheduleInstallments?.Count > 0)
                    {
                        // The title shows the remaining balance only when the schedule returned
                        // items.
                        Title = policyBillingDetails.RemainingBalance?.ToString("C2");

                        // Takes the first installment, in list order, whose invoice date is now or
                        // later in UTC. Example: invoices for last month, next week and next month
                        // give next week's, provided the list is in that order.
                        ScheduledInstallmentModel? scheduleInstallment = scheduleInstallments.Where(c => c.InvoiceDate >= DateTime.UtcNow).FirstOrDefault();
                        if (scheduleInstallment != null)
                        {
                            m_AutomaticallyDueDate = scheduleInstallment.InvoiceDate;
                            m_PaymentAmount = scheduleInstallment.InvoiceAmount.ToString("C2");
                        }
                    }
                }
                // The schedule load is started but not awaited, so the lines below run while it
                // may still be fetching.
                if (await FeatureManager.IsEnabledAsync("EnablePaymentSchedule"))
                    LoadScheduledInstallment();
                if (policyBillingDetails != null)
                {
                    HasAmountDue = policyBillingDetails.HasAmountDue;

                    if (policyBillingDetails.HasAmountDue)
                        PaymentAmountDue = policyBillingDetails.AmountDue.Value;

                    if (policyBillingDetails.AmountDueDate.HasValue)
                        PaymentAmountDueDate = policyBillingDetails.AmountDueDate.Value;

                    // If the policy is paid in full, we should hide the dashboard notification card and hide the paynow button.
                    if (policyBillingDetails.HasAmountDue && policyBillingDetails.AmountDue > 0)
                    {
                        if (Policy?.Flags != null && Policy.Flags.ShowAsPaidInFull)
                        {
                            NotificationCardIsVisible = PaynowIsVisible = false;
                        }
                    }
                    else
                    {
                        PaynowIsVisible = false;
                    }
                }
            }
        }

        private async Task ExecutePayNowCommand()
        {
            // ReactiveCommand reports itself as not executable while this task runs, so repeated
            // taps do not start a second flow.
            LoggingService.LogEvent(LogEventNames.Payments_Pay_Now_Click);
            await ExecutePaymentFlowAsync();
        }

        /// <summary>
        /// Passes the inherited reinstatement, term and billing values as they are at the moment of
        /// the tap.
        /// </summary>
        private async Task ExecutePaymentFlowAsync()
        {
            // QL and billing detail results
            await _paymentFlowService.ExecutePaymentFlow(ReinstatementDetails, CurrentTerm, RenewalTerm, BillingDetails, RenewalBillingDetails, IsRenewalAvailable);
        }
        #endregion
    }
}
