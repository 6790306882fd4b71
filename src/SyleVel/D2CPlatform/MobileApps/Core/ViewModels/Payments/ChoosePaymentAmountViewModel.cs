/*
 * Drives the screen where a customer picks how much to pay: the amount due, a combined
 * current-and-renewal amount, or an amount they type. Init takes the billing details and policy
 * from navigation data. Setting them fires reactive subscriptions that work out the
 * automatic-payment status, the over-balance restriction and the under-balance warning, and,
 * behind a feature flag, load the installment schedule. Submit reads the amount for the checked
 * option and validates it. It either goes straight on or first shows an automatic-payment
 * confirmation, then stores the amount in session state and pushes the payment method screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Models.Enums;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Apply;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Schedule;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;

public class ChoosePaymentAmountViewModel : PaymentBaseViewModel
{
    /// <summary>
    /// Backing fields for the bindable properties below. Each setter returns early on an unchanged
    /// value, so no change notification fires for a repeated assignment.
    /// </summary>
    private bool displayLessThanFullAmountWarning;
    private decimal currentAndRenewalAmt;
    /// <summary>
    /// Set only in Init from the navigation data. ViewIsAppearing acts only once it is set, and
    /// GoPaymentAsync reads its PolicyId and passes it on to the next screen.
    /// </summary>
    private PolicyModel policyModel;
    private ReactiveCommand<Unit, Unit> storeLocatorCommand;
    private ReactiveCommand<Unit, Unit> submitPaymentCommand;

    /// <summary>
    /// A public field rather than a property, so assigning it in the constructor raises no change
    /// notification.
    /// </summary>
    public ReactiveCommand<Unit, Unit> OnBackButtonCommand;

    private bool isLoadingInstallments;
    private bool isAutomaticPayment;
    private bool isRestrictOtherAmount;
    private bool isPaymentScheduleAvailable;
    /// <summary>
    /// Date and formatted amount of the first installment, filled by LoadScheduledInstallment.
    /// While m_PaymentAmount is null, ShowMessageAsync uses the billing details' amount due and due
    /// date instead.
    /// </summary>
    private DateTime m_AutomaticallyDueDate;
    private string m_PaymentAmount;
    private ReactiveCommand<Unit, Unit> onCallCommand;
    /// <summary>
    /// Typed amount. It is rounded to two places wherever it is compared or read, and decimal.Round
    /// defaults to banker's rounding: 10.005 becomes 10.00 and 10.015 becomes 10.02.
    /// </summary>
    private decimal _otherAmount;
    /// <summary>
    /// The three Checked flags are independent booleans, and nothing here clears the others when
    /// one is set. ToPaymentType and ReadPaymentAmount each read them in a fixed order, with amount
    /// due winning in both.
    /// </summary>
    private bool amountDueChecked;
    private bool otherAmountChecked;
    private bool currentAndRenewalChecked;
    private bool shouldDisplayCallCustSvc;
    private BillingDetailsModel paymentBillingDetails;
    private bool showCurrentAndRenewalPaymentOption;
    private string currentAmountText;
    private List<ScheduledInstallmentModel> scheduledInstallmentItems;

    /// <summary>
    /// Gets or sets the other amount to pay.
    /// </summary>
    [Reactive]
    public decimal OtherAmount
    {
        get => _otherAmount;
        set
        {
            if (decimal.Equals(_otherAmount, value))
            {
                return;
            }

            // RaiseAndSetIfChanged stores the value and notifies, and the call after it raises a
            // further notification under the caller's name, OtherAmount.
            _ = this.RaiseAndSetIfChanged(ref _otherAmount, value);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the amount due is checked.
    /// </summary>
    [Reactive]
    public bool AmountDueChecked
    {
        get => amountDueChecked;
        set
        {
            if (amountDueChecked == value)
            {
                return;
            }

            _ = this.RaiseAndSetIfChanged(ref amountDueChecked, value);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the other amount is checked.
    /// </summary>
    [Reactive]
    public bool OtherAmountChecked
    {
        get => otherAmountChecked;
        set
        {
            if (otherAmountChecked == value)
            {
                return;
            }

            _ = this.RaiseAndSetIfChanged(ref otherAmountChecked, value);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the current and renewal amount is checked.
    /// </summary>
    [Reactive]
    public bool CurrentAndRenewalChecked
    {
        get => currentAndRenewalChecked;
        set
        {
            if (currentAndRenewalChecked == value)
            {
                return;
            }

            _ = this.RaiseAndSetIfChanged(ref currentAndRenewalChecked, value);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether customer service is displayed
    /// in the choose payment amount screen.
    /// </summary>
    [Reactive]
    public bool ShouldDisplayCallCustSvc
    {
        get => shouldDisplayCallCustSvc;
        set
        {
            if (shouldDisplayCallCustSvc == value)
            {
                return;
            }

            _ = this.RaiseAndSetIfChanged(ref shouldDisplayCallCustSvc, value);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether warning message should be display to customer.
    /// In case they have less than the full amount for payment.
    /// </summary>
    public bool DisplayLessThanFullAmountWarning
    {
        // Set by the amount subscription and handed to the payment method screen in the navigation
        // data built by GoPaymentAsync.
        get => displayLessThanFullAmountWarning;
        set
        {
            if (displayLessThanFullAmountWarning == value)
            {
                return;
            }

            displayLessThanFullAmountWarning = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets total current and renewal amount of customer.
    /// </summary>
    public decimal CurrentAndRenewalAmt
    {
        // Sum of the current and renewal amounts due, recomputed only while the combined option is
        // shown. For example, 120.50 due now plus 300.00 on renewal gives 420.50. It keeps its
        // last value if the option is later hidden.
        get => currentAndRenewalAmt;
        set
        {
            if (decimal.Equals(currentAndRenewalAmt, value))
            {
                return;
            }

            currentAndRenewalAmt = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets Payment Billing details
    /// </summary>
    [Reactive]
    public BillingDetailsModel PaymentBillingDetails
    {
        // Equals(a, b) defers to the model's Equals. Unless that is overridden, only the very same
        // instance counts as unchanged, so any new instance notifies and re-runs the amount
        // subscription.
        get => paymentBillingDetails;
        set
        {
            if (Equals(paymentBillingDetails, value))
            {
                return;
            }

            _ = this.RaiseAndSetIfChanged(ref paymentBillingDetails, value);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether StoreLocatorCommand.
    /// </summary>
    public ReactiveCommand<Unit, Unit> StoreLocatorCommand
    {
        get => storeLocatorCommand;
        set
        {
            if (Equals(storeLocatorCommand, value))
            {
                return;
            }

            storeLocatorCommand = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether SubmitPaymentCommand.
    /// </summary>
    public ReactiveCommand<Unit, Unit> SubmitPaymentCommand
    {
        get => submitPaymentCommand;
        set
        {
            if (Equals(submitPaymentCommand, value))
            {
                return;
            }

            submitPaymentCommand = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or decide whether to show Current and Renew date payment option
    /// </summary>
    [Reactive]
    public bool ShowCurrentAndRenewalPaymentOption
    {
        get => showCurrentAndRenewalPaymentOption;
        set
        {
            if (showCurrentAndRenewalPaymentOption == value)
            {
                return;
            }

            _ = this.RaiseAndSetIfChanged(ref showCurrentAndRenewalPaymentOption, value);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets a value indicating whether DisplayStoreLocator.
    /// </summary>
    public bool DisplayStoreLocator
    {
        // Computed from brand flags on each read and never raises a change notification.
        get =>
            App.IsBrandEncompass ||
            App.IsBrandDirectAuto;
    }

    /// <summary>
    /// Gets a value indicating whether PayOverPhoneTitle.
    /// </summary>
    public string PayOverPhoneTitle
    {
        // Three brand flags select the service representative wording, and every other brand gets
        // the agent wording.
        get
        {
            if (App.IsBrandEncompass ||
                App.IsBrandJALTARIX ||
                App.IsBrandJALTARIX360)
            {
                return AppResources.PayOverPhoneServiceRepresentativeTitle;
            }

            return AppResources.PayOverPhoneAgentTitle;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to display a customer's current amount due or scheduled payment.
    /// </summary>
    [Reactive]
    public string CurrentAmountText
    {
        get => currentAmountText;
        set
        {
            if (string.Equals(currentAmountText, value, StringComparison.Ordinal))
            {
                return;
            }

            _ = this.RaiseAndSetIfChanged(ref currentAmountText, value);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Installments shown to the customer, replaced by LoadScheduledInstallment only when a fetch
    /// returns at least one item. An empty or failed fetch leaves the earlier list in place.
    /// </summary>
    [Reactive]
    public List<ScheduledInstallmentModel> ScheduledInstallmentItems
    {
        get => scheduledInstallmentItems;
        set
        {
            if (Equals(scheduledInstallmentItems, value))
            {
                return;
            }

            _ = this.RaiseAndSetIfChanged(ref scheduledInstallmentItems, value);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Guard for LoadScheduledInstallment. It is true while a fetch runs, so overlapping triggers
    /// from the two subscriptions start at most one fetch at a time.
    /// </summary>
    [ObservableAsProperty]
    public bool IsLoadingInstallments
    {
        get => isLoadingInstallments;
        set
        {
            if (isLoadingInstallments == value)
            {
                return;
            }

            isLoadingInstallments = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Recomputed from the payment method whenever either subscription sees billing details. Submit
    /// reads it to decide whether the confirmation popup comes first.
    /// </summary>
    [ObservableAsProperty]
    public bool IsAutomaticPayment
    {
        get => isAutomaticPayment;
        set
        {
            if (isAutomaticPayment == value)
            {
                return;
            }

            isAutomaticPayment = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// True when the other-amount option is checked and its rounded value exceeds the remaining
    /// balance. With a balance of 250.00, a typed 250.004 rounds to 250.00 and passes, while 250.01
    /// is restricted.
    /// </summary>
    [ObservableAsProperty]
    public bool IsRestrictOtherAmount
    {
        get => isRestrictOtherAmount;
        set
        {
            if (isRestrictOtherAmount == value)
            {
                return;
            }

            isRestrictOtherAmount = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether a payment schedule is available.
    /// </summary>
    [ObservableAsProperty]
    public bool IsPaymentScheduleAvailable
    {
        // Turned on once a non-empty schedule loads. Nothing here turns it off again.
        get => isPaymentScheduleAvailable;
        set
        {
            if (isPaymentScheduleAvailable == value)
            {
                return;
            }

            isPaymentScheduleAvailable = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether calls the command.
    /// </summary>
    public ReactiveCommand<Unit, Unit> OnCallCommand
    {
        get => onCallCommand;
        set
        {
            if (Equals(onCallCommand, value))
            {
                return;
            }

            onCallCommand = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Amount due is checked and the default label is set before the triggers are created, so the
    /// first emissions of the subscriptions see these values. OnCallCommand wraps an async void
    /// method with ReactiveCommand.Create, so the command completes as soon as the call starts.
    /// </summary>
    public ChoosePaymentAmountViewModel(
        ILoggingService l,
        IEssentialsWrapper essentials,
        IPopUpHelper p,
        INavigationService n,
        IMessagingCenterWrapper m,
        IConnectivityChecks c,
        IDCardService idc)
        : base(l, essentials, p, n, m, c, idc)
    {
        AmountDueChecked = true;
        CurrentAmountText = AppResources.CurrentAmountText;
        StoreLocatorCommand = ReactiveCommand.CreateFromTask(
            () => ExecuteStoreLocatorCommand());
        SubmitPaymentCommand = ReactiveCommand.CreateFromTask(() => Submit());
        OnBackButtonCommand = ReactiveCommand.CreateFromTask(() => ExecuteBackButtonCommandAsync());
        OnCallCommand = ReactiveCommand.Create(() => ExecuteCallCommandAsync());

        CreateReactiveTriggers();
    }

    /// <inheritdoc />
    public override void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);
        // Does nothing until Init has supplied both the policy and the billing details. After that
        // it repeats Init's customer service choice on every appearance.
        if (policyModel is not null && PaymentBillingDetails is not null)
        {
            if (App.IsBrandJALTARIX360)
            {
                ShouldDisplayCallCustSvc = true;
            }
            else
            {
                // Customer service is shown for every brand except JALTARIX when the policy is
                // sold direct to consumer. JALTARIX360 is handled by the branch above.
                ShouldDisplayCallCustSvc = !(App.IsBrandJALTARIX || App.IsBrandJALTARIX360) || ((App.IsBrandJALTARIX || App.IsBrandJALTARIX360) && Policy?.DistributionChannel != Channel.DirectToConsumer);
            }

            // On coming back to the screen, a typed amount such as 45.00 becomes 0.00 and amount
            // due is checked; OtherAmountChecked keeps its value. The reset fires the amount
            // subscription again, which recomputes the warning and the restriction.
            if (OtherAmount > 0)
            {
                AmountDueChecked = true;
                OtherAmount = 0.0m;
            }
        }
    }

    /// <inheritdoc />
    public override void ViewIsDisappearing(object sender, EventArgs e)
    {
        // Adds nothing to the base behaviour.
        base.ViewIsDisappearing(sender, e);
    }

    private async Task ExecuteBackButtonCommandAsync()
    {
        // The click is logged before the pop, so it is recorded even if navigation fails.
        LoggingService.LogEvent(Helpers.LogEventNames.Payments_Home_Click);
        await _navigationService.PopViewModel();
    }

    private void CreateReactiveTriggers()
    {
        // Updates the payment options when the current or renewal billing details change
        this.WhenAny(
            x => x.BillingDetails,
            x => x.RenewalBillingDetails,
            (f, b) =>
                new
                {
                    billingDetails = f.Value,
                    renewalBillingDetails = b.Value
                })
            .Subscribe(
                async values =>
                {
                    // The combined option is offered only outside the Encompass and JALTARIX360
                    // brands, and only when both the current and renewal bills have something due.
                    // A null detail makes the comparison false.
                    this.ShowCurrentAndRenewalPaymentOption =
                        !(App.IsBrandEncompass ||
                        App.IsBrandJALTARIX360)
                        && values.billingDetails?.AmountDue > 0
                        && values.renewalBillingDetails?.AmountDue > 0;

                    if (this.ShowCurrentAndRenewalPaymentOption)
                    {
                        // Both amounts are known to be positive here. For example, 80.00 current
                        // plus 150.00 renewal gives 230.00.
                        this.CurrentAndRenewalAmt =
                        (decimal)values.renewalBillingDetails?.AmountDue
                        + (decimal)this.BillingDetails?.AmountDue;
                    }

                    if (values.billingDetails is not null)
                    {
                        // Payment method codes "AC" and "AS" and any method containing "eft" in
                        // any case count as automatic payment. "Auto Pay" counts only for the
                        // JALTARIX and DirectAuto brands, and that match is case-sensitive.
                        IsAutomaticPayment = BillingDetails.PaymentMethod.Equals("AC")
                            || BillingDetails.PaymentMethod.Equals("AS")
                            || BillingDetails.PaymentMethod.ToLower().Contains("eft")
                            || ((App.IsBrandJALTARIX || App.IsBrandDirectAuto) && BillingDetails.PaymentMethod.Contains("Auto Pay"));

                        // The label switches to the automatic-payment wording but is never
                        // switched back here. Once set, it stays for the life of this view model.
                        if (IsAutomaticPayment)
                        {
                            CurrentAmountText = "Amount Scheduled for Automatic Payment";
                        }

                        // MAUIGEN-1089: Display EFT Schedules with Automatic Payments
                        if (await FeatureManager.IsEnabledAsync("EnablePaymentSchedule"))
                        {
                            // Not awaited, because the method is async void. Its own
                            // IsLoadingInstallments guard drops calls made while a fetch is
                            // running.
                            LoadScheduledInstallment();
                        }
                    }
                });

        // Handles changes to the other amount or the payment billing details
        this.WhenAny(
            x => x.OtherAmountChecked,
            x => x.OtherAmount,
            x => x.PaymentBillingDetails,
            (f, b, p) =>
                new
                {
                    isOtherAmount = f.Value,
                    otherAmount = b.Value,
                    bd = p.Value
                })
            .Subscribe(
                async values =>
                {
                    // Fires on subscription and whenever the option flag, the typed amount or the
                    // billing details change. With no details the balance is taken as 0, so any
                    // positive other amount is restricted and no positive amount triggers the
                    // warning.
                    decimal otherAmnt = decimal.Round(values.otherAmount, 2);
                    decimal remainingBalance = values.bd?.RemainingBalance ?? 0;

                    // With a balance of 500.00, typing 200 shows the warning, while 500.004 rounds
                    // to 500.00 and does not.
                    DisplayLessThanFullAmountWarning = OtherAmountChecked && otherAmnt < remainingBalance;

                    // One event is logged per emission, including the initial one and each change
                    // of the typed amount.
                    if (OtherAmountChecked)
                    {
                        LoggingService.LogEvent(Helpers.LogEventNames.Make_Payment_Other);
                    }
                    else
                    {
                        LoggingService.LogEvent(Helpers.LogEventNames.Make_Payment_Current);
                    }

                    if (values.bd is not null)
                    {
                        // Same automatic-payment rule as the first subscription, applied to the
                        // details from Init. Whichever subscription runs last decides the flag and
                        // the label.
                        IsAutomaticPayment = values.bd.PaymentMethod.Equals("AC")
                            || values.bd.PaymentMethod.Equals("AS")
                            || values.bd.PaymentMethod.ToLower().Contains("eft")
                            || ((App.IsBrandJALTARIX || App.IsBrandDirectAuto) && values.bd.PaymentMethod.Contains("Auto Pay"));

                        if (IsAutomaticPayment)
                        {
                            CurrentAmountText = "Amount Scheduled for Automatic Payment";
                        }

                        // MAUIGEN-1089: Display EFT Schedules with Automatic Payments
                        if (await FeatureManager.IsEnabledAsync("EnablePaymentSchedule"))
                        {
                            LoadScheduledInstallment();
                        }
                    }

                    if (values.isOtherAmount)
                    {
                        // With a balance of 300.00, typing 300.50 sets the restriction. Unchecking
                        // the option clears it whatever the amount is.
                        IsRestrictOtherAmount = otherAmnt > remainingBalance;
                    }
                    else
                    {
                        IsRestrictOtherAmount = false;
                    }
                });
    }

    /// <summary>
    /// Fire-and-forget loader. Callers do not await it, so the guard flag, not the caller, stops a
    /// second fetch while one is in flight. Errors are swallowed and the flag is cleared in
    /// finally, so a failed fetch leaves the screen unchanged and a later trigger can try again.
    /// </summary>
    private async void LoadScheduledInstallment()
    {
        if (IsLoadingInstallments)
        {
            return;
        }

        IsLoadingInstallments = true;
        try
        {
            // Retrieve scheduled installment
            var scheduledInstallment = await GetPaymentScheduleAsync();

            // A null or empty result changes nothing. A list with items replaces the bound list.
            if (scheduledInstallment?.Count > 0)
            {
                ScheduledInstallmentItems = scheduledInstallment;

                // Get first installment
                var initialSchedule = scheduledInstallment.FirstOrDefault();
                // The first installment supplies the amount and date quoted by the
                // automatic-payment popup. The page title shows that amount in the current
                // culture's currency format with two decimals.
                if (initialSchedule is not null)
                {
                    this.m_AutomaticallyDueDate = initialSchedule.InvoiceDate;
                    this.m_PaymentAmount = initialSchedule.InvoiceAmount.ToString("C2");
                    Title = initialSchedule.InvoiceAmount.ToString("C2");
                }

                IsPaymentScheduleAvailable = true;
            }
        }
        catch
        {
            // Ignore errors with installment schedule
        }
        finally
        {
            IsLoadingInstallments = false;
        }
    }

    /// <inheritdoc />
    public override async Task Init(NavModel initData)
    {
        // Billing details are assigned before the policy, so the subscription they trigger runs
        // while policyModel still holds its earlier value; that subscription does not read it.
        await base.Init(initData);
        if (initData is not null)
        {
            // The policy is cast directly, so the navigation data must carry a PolicyModel.
            // Setting the billing details here triggers the amount subscription.
            this.PaymentBillingDetails = initData.BillingDetails;
            this.policyModel = (PolicyModel)initData.Policy;
        }

        // Runs whether or not navigation data arrived, and reads the inherited Policy rather than
        // policyModel. For the brands named in the condition, a null Policy also yields true,
        // because null does not equal DirectToConsumer.
        if (App.IsBrandJALTARIX360)
        {
            ShouldDisplayCallCustSvc = true;
        }
        else
        {
            ShouldDisplayCallCustSvc = !(App.IsBrandJALTARIX || App.IsBrandJALTARIX360) || ((App.IsBrandJALTARIX || App.IsBrandJALTARIX360) && Policy?.DistributionChannel != Channel.DirectToConsumer);
        }
    }

    private async Task ExecuteStoreLocatorCommand()
    {
        // Opens the store locator screen with no navigation data.
        await _navigationService.PushViewModel<PaymentStoreLocatorViewModel>();
    }

    /// <summary>
    /// The amount read by Submit is captured by the accept action, so accepting pays exactly that
    /// amount. Declining only hides the popup, and nothing is stored or pushed.
    /// </summary>
    private async Task ShowMessageAsync(decimal amount)
    {
        // The date always uses the MM/dd/yyyy pattern, whatever the device culture is. Until the
        // schedule has loaded, the amount due and its date stand for the scheduled payment.
        string message = $"There is an automatic payment scheduled for {m_PaymentAmount ?? PaymentBillingDetails?.AmountDue?.ToString("C2")} on {(m_PaymentAmount is null ? PaymentBillingDetails?.AmountDueDate : m_AutomaticallyDueDate)?.ToString("MM/dd/yyyy")}. " +
            $"This automatic payment will not be canceled if you make additional payments." +
            $"{Environment.NewLine}Are you sure you wish to continue? ";

        await _popupHelper.ShowPopup(new()
        {
            Title = string.Empty,
            Description = message,
            DescriptionTextType = Microsoft.Maui.TextType.Text,
            ButtonMode = Constants.PopUpButtonMode.TwoButtons,
            DeclineAction = () => _popupHelper.HidePopup(),
            DeclineButtonTitle = AppResources.CancelButtonText,
            AcceptAction = async () =>
            {
                _popupHelper.HidePopup();
                await GoPaymentAsync(amount);
            },
            AcceptButtonTitle = AppResources.RoadSideContinue,
            AllowBackgroundTapToClose = true,
        });
    }

    /// <summary>
    /// Amount and type come from the same checked flags but through two separate methods. Only the
    /// first validation error is shown. With amount due checked and 95.20 due, the model gets 95.20
    /// and type Current.
    /// </summary>
    private async Task Submit()
    {
        var amount = ReadPaymentAmount();
        var validationResults = new PaymentAmountModel
        {
            Amount = amount,
            Type = ToPaymentType()
        }.Validate();

        if (validationResults is not null && validationResults.Count() > 0)
        {
            await _popUpHelper.ShowPopup(new PopUpConfigModel()
            {
                Title = "Error",
                Description = validationResults.FirstOrDefault().ErrorMessage,
                DescriptionTextType = Microsoft.Maui.TextType.Text,
                ButtonMode = Constants.PopUpButtonMode.CloseOnly,
                CloseButtonAction = HidePopup,
                AllowBackgroundTapToClose = true,
            });
            return;
        }
        else if (IsRestrictOtherAmount)
        {
            // Validation passed but the typed amount exceeds the remaining balance, so Submit
            // stops without a popup.
            return;
        }

        // Customers on automatic payment confirm first, because the message tells them their
        // scheduled payment continues alongside this one.
        if (IsAutomaticPayment)
        {
            await ShowMessageAsync(amount);
        }
        else
        {
            // Make a payment
            await GoPaymentAsync(amount);
        }
    }

    /// <summary>
    /// The amount goes into session state under the "PaymentState" key before navigating, while the
    /// policy and the warning flag travel in the navigation model. Reading PolicyId requires Init
    /// to have set policyModel first.
    /// </summary>
    private async Task GoPaymentAsync(decimal amount)
    {
        // Make a payment
        await _stateManagerContainer.Session.SetAsync("PaymentState",
            new SyleVel.D2CPlatform.Shared.Client.Features.Payments.Apply.PaymentModel()
            {
                Amount = amount,
                PolicyId = policyModel.PolicyId
            });

        await _navigationService.PushViewModel<ChoosePaymentMethodViewModel>(
                    new NavModel()
                    {
                        Policy = policyModel,
                        Data = new Dictionary<string, object>()
                        {
                            { nameof(DisplayLessThanFullAmountWarning), DisplayLessThanFullAmountWarning }
                        }
                    }, needsNavigationPage: true);
    }

    /// <summary>
    /// Anything other than amount due or current-and-renewal counts as Other, including the case
    /// where no flag is set.
    /// </summary>
    private PaymentAmountType ToPaymentType()
    {
        if (this.AmountDueChecked)
        {
            return PaymentAmountType.Current;
        }
        else if (this.CurrentAndRenewalChecked)
        {
            return PaymentAmountType.CurrentAndRenewal;
        }

        return PaymentAmountType.Other;
    }

    /// <summary>
    /// When none of the three flags is set, this falls back to the renewal amount due, and missing
    /// details give 0. A typed other amount of 19.999 returns 20.00.
    /// </summary>
    private decimal ReadPaymentAmount()
    {
        decimal amnt = default;
        if (this.AmountDueChecked)
        {
            amnt = this.PaymentBillingDetails?.AmountDue ?? 0;
        }
        else if (this.OtherAmountChecked)
        {
            amnt = decimal.Round(OtherAmount, 2);
        }
        else if (CurrentAndRenewalChecked)
        {
            amnt = this.CurrentAndRenewalAmt;
        }
        else
        {
            amnt = this.RenewalBillingDetails?.AmountDue ?? 0;
        }

        return amnt;
    }

    /// <summary>
    /// When PlacePhoneCall reports false, the number is copied to the clipboard before the popup
    /// explains why. Any exception from dialling, the clipboard or the popup is swallowed inside
    /// this method.
    /// </summary>
    private async void ExecuteCallCommandAsync()
    {
        try
        {
            // Add message for user when no phone call could be made
            if (!_essentialsWrapper.PlacePhoneCall(AppSettings.CustomerServicePhone))
            {
                await _essentialsWrapper.SendToClipboard(AppSettings.CustomerServicePhone);

                await _popupHelper.ShowPopup(new PopUpConfigModel()
                {
                    Title = AppResources.PageContentWordsNumberSentToClipboard,
                    Description = AppResources.PageContentWordsCannotDialPhone,
                    DescriptionTextType = Microsoft.Maui.TextType.Text,
                    ButtonMode = Constants.PopUpButtonMode.OneButton,
                    AcceptAction = () => _popupHelper.HidePopup(),
                    AcceptButtonTitle = AppResources.PageContentWordClose,
                    AllowBackgroundTapToClose = true,
                });
            }
        }
        catch
        {
            /*If unable to place phone call*/
        }
    }
}
