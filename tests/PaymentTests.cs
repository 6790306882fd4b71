/*
 * Walks the payment screens with the Phone helper, mostly as the "driver" account on policy
 * PA-1000001. It covers the payments and automatic payments screens, managing enrollment, choosing
 * an amount, choosing or adding a saved method, and submitting. Each test edits Backend.Current
 * after Start, which resets it, and before SignIn. PayNow, MethodScreen and PayReinstatement chain
 * those steps to reach a given screen. Chosen amounts and methods are checked in the session entry
 * read by PaymentState, and what a screen lists through Shown and the phone's visible texts.
 */
using System.Windows.Input;
using Stubs;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Reinstatement;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Apply;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;

namespace Tests;

public class PaymentTests
{
    [Fact]
    public void PaymentsScreenShowsHistoryAmountDueScheduleAndPaysNow()
    {
        // With automatic payments switched off, View All Payments opens PaymentsViewModel rather
        // than AutomaticPaymentsViewModel.
        var phone = Phone.Start("FeatureFlags__EnableAutomaticPayments=false").SignIn();
        var vm = phone.Tap(phone.Vm<DashboardViewModel>().ViewAllPaymentsCommand).Vm<PaymentsViewModel>();
        Assert.Equal(new[] { 148.50m, 148.50m, 151.00m }, vm.RecentPayments.Payments.Select(p => p.PaymentAmount));
        Assert.True(vm.HasAmountDue);
        Assert.Equal(148.50m, vm.PaymentAmountDue);
        Assert.Equal(new DateTime(2027, 1, 5), vm.PaymentAmountDueDate);
        Assert.False(vm.IsAutomaticPayment);
        Assert.Equal(new[] { 148.50m, 123.75m, 123.75m }, vm.ScheduledInstallmentItems.Select(i => i.InvoiceAmount));
        Assert.True(vm.PaynowIsVisible);
        Assert.IsType<ChoosePaymentAmountViewModel>(phone.Tap(vm.PayNowCommand).Top.BindingContext);
    }

    [Theory]
    [InlineData("EFTCheckingSavings", "Encompass", true)]
    [InlineData("Auto Pay", "DirectAuto", true)]
    [InlineData("Auto Pay", "Encompass", false)]
    [InlineData("AC", "DirectAuto", true, false)]
    public void PaymentsScreenDetectsAutomaticPaymentByCodeAndBrand(string method, string brand, bool automatic, bool dueDate = true)
    {
        // Settings must go to Start, because they become environment variables set before the app
        // is built.
        var phone = Phone.Start("FeatureFlags__EnableAutomaticPayments=false", "Brand=" + brand);
        // The tuple assignment sets every term's method and, in the fourth row, clears its due
        // date. Even without a date, AC on DirectAuto is still automatic and the amount due still
        // reads 148.50. Rows two and three show that Auto Pay counts on DirectAuto but not on
        // Encompass.
        Backend.Current.Policy("PA-1000001").Terms.ForEach(t => (t.BillingDetails.PaymentMethod, t.BillingDetails.AmountDueDate) = (method, dueDate ? t.BillingDetails.AmountDueDate : null));
        var vm = phone.SignIn().Tap(phone.Vm<DashboardViewModel>().ViewAllPaymentsCommand).Vm<PaymentsViewModel>();
        Assert.Equal(automatic, vm.IsAutomaticPayment);
        Assert.Equal(148.50m, vm.PaymentAmountDue);
    }

    [Fact]
    public void AutomaticPaymentsScreenShowsEnrollmentTermAndRefusesEnrollingWithABalance()
    {
        var phone = Phone.Start().SignIn();
        var vm = phone.Tap(phone.Vm<DashboardViewModel>().ViewAllPaymentsCommand).Vm<AutomaticPaymentsViewModel>();
        // The term range is two MM/dd/yyyy dates joined by " - "; the property name is used as it
        // stands.
        Assert.Equal("07/01/2026 - 01/01/2027", vm.EfectiveDate);
        Assert.Equal(148.50m, vm.AutoPayBillingDetails.AmountDue);
        Assert.True(vm.EnrollNowIsVisible && vm.ManageEnrollIsVisible && vm.PaynowIsVisible && vm.HasOutstandingBalance);
        Assert.False(vm.IsAutomaticPayment);
        Assert.Equal(3, vm.ScheduledInstallmentItems.Count);
        Assert.Equal(3, vm.RecentPayments.Payments.Count);

        // Enroll Now with 148.50 due is refused: a popup titled Outstanding Balance appears and
        // the backend term stays unenrolled. The Contains check also matches a description reading
        // 148.50.
        phone.Tap(vm.EnrollNowCommand);
        Assert.Equal("Outstanding Balance", phone.Popup.Title);
        Assert.Contains("48.50", phone.Popup.Description);
        Assert.False(Backend.Current.Policy("PA-1000001").Terms[0].Flags.IsEnrolledInAutoPay);
        // After the popup is accepted, Pay Now on the same screen opens the amount screen.
        phone.On(phone.Popup.AcceptAction);
        Assert.IsType<ChoosePaymentAmountViewModel>(phone.Tap(vm.PayNowCommand).Top.BindingContext);
    }

    [Fact]
    public void ChangingTheMethodConfirmsAndRemovingAutomaticPaymentsTellsThePaymentsScreen()
    {
        var phone = Phone.Start();
        var data = Backend.Current.Policy("PA-1000001");
        // Every term is enrolled, marked EFTCreditCard and given the first saved method, the one
        // ending 1111 as the manage screen confirms, as its autopay method.
        data.Terms.ForEach(t => (t.Flags.IsEnrolledInAutoPay, t.BillingDetails.PaymentMethod, t.BillingDetails.AutoPayMethod) = (true, "EFTCreditCard", data.PaymentMethods[0]));
        var vm = phone.SignIn().Tap(phone.Vm<DashboardViewModel>().ViewAllPaymentsCommand).Vm<AutomaticPaymentsViewModel>();
        Assert.True(vm.IsAutomaticPayment);
        Assert.False(vm.EnrollNowIsVisible);
        var manage = phone.Tap(vm.ManageEnrollCommand).Vm<ManageAutomaticPaymentsViewModel>();
        Assert.Equal("EFTCreditCard", manage.PaymentMethodText);
        Assert.Equal("1111", manage.SelectedPaymentMethod.LastFour);
        // Selecting the second saved method and confirming shows the update message, not the
        // enrollment one seen when starting unenrolled.
        var done = phone.Tap(manage.PaymentSelectedCommand, manage.PaymentMethods[1]).Tap(manage.ConfirmCommand).Vm<AutomaticConfirmationViewModel>();
        Assert.Equal("Automatic Payment method has been successfully updated.", done.ConfirmationMessage);
        // Done returns to the same AutomaticPaymentsViewModel instance, which now lists the method
        // ending 6789.
        phone.Tap(done.OnDoneCommand);
        Assert.Same(vm, phone.Top.BindingContext);
        Assert.Contains("Paid with the method ending 6789", phone.Texts);
        manage = phone.Tap(vm.ManageEnrollCommand).Vm<ManageAutomaticPaymentsViewModel>();
        // Removal opens no confirmation screen. The same payments instance is back on top and
        // marks the removal completed, and the backend term falls back to Direct Bill.
        phone.Tap(manage.RemoveAutoPayCommand);
        Assert.Same(vm, phone.Top.BindingContext);
        Assert.True(vm.IsRemoveAutoPayCompleted);
        Assert.Equal("Direct Bill", Backend.Current.Policy("PA-1000001").Terms[0].BillingDetails.PaymentMethod);
        Assert.False(vm.IsAutomaticPayment);
    }

    [Fact]
    public void EnrollingWithAChosenMethodConfirmsAndDoneReturnsToAutomaticPayments()
    {
        var phone = Phone.Start();
        // With the minimum due set to 0, Enroll Now opens the setup screen rather than the
        // Outstanding Balance popup seen in the previous test.
        Backend.Current.Policy("PA-1000001").Terms[0].BillingDetails.MinimumAmountDue = 0;
        var payments = phone.SignIn().Tap(phone.Vm<DashboardViewModel>().ViewAllPaymentsCommand).Vm<AutomaticPaymentsViewModel>();
        var setup = phone.Tap(payments.EnrollNowCommand).Vm<ManageAutomaticPaymentsViewModel>();
        Assert.Equal(new[] { "1111", "6789" }, setup.PaymentMethods.Select(m => m.LastFour));
        // Picking the second method, ending 6789, and confirming enrolls the backend term with
        // payment method EFTCheckingSavings.
        var vm = phone.Tap(setup.PaymentSelectedCommand, setup.PaymentMethods[1]).Tap(setup.ConfirmCommand).Vm<AutomaticConfirmationViewModel>();
        Assert.Equal("Automatic Payment enrollment has been completed successfully!", vm.ConfirmationMessage);
        var term = Backend.Current.Policy("PA-1000001").Terms[0];
        Assert.True(term.Flags.IsEnrolledInAutoPay);
        Assert.Equal("EFTCheckingSavings", term.BillingDetails.PaymentMethod);
        phone.Tap(vm.OnDoneCommand);
        // Done pops back to the same instance, which now reports automatic payment.
        Assert.Same(payments, phone.Top.BindingContext);
        Assert.True(payments.IsAutomaticPayment);
        Assert.Contains("Paid with the method ending 6789", phone.Texts);
    }

    [Fact]
    public void AmountScreenShowsTheAmountDueCallsAndStoresTheChosenAmount()
    {
        var phone = PayNow();
        var vm = phone.Vm<ChoosePaymentAmountViewModel>();
        Assert.Equal(148.50m, vm.PaymentBillingDetails.AmountDue);
        Assert.Equal("Current amount due", vm.CurrentAmountText);
        Assert.True(vm.DisplayStoreLocator && vm.ShouldDisplayCallCustSvc);
        Assert.Equal("Pay over the phone with your agent", vm.PayOverPhoneTitle);
        phone.Tap(vm.OnCallCommand);
        // The headless phone prints the number instead of dialing it.
        Assert.Contains("[phone] dial 800-555-0110", phone.Printed);

        // Submitting the default choice stores 148.50 and policy id 1001 in the session entry and
        // opens the method screen.
        phone.Tap(vm.SubmitPaymentCommand);
        Assert.IsType<ChoosePaymentMethodViewModel>(phone.Top.BindingContext);
        var state = PaymentState();
        Assert.Equal((148.50m, 1001), (state.Amount, state.PolicyId));
    }

    [Fact]
    public void CurrentAndRenewalOptionPaysBothAmounts()
    {
        var phone = PayNow();
        var vm = phone.Vm<ChoosePaymentAmountViewModel>();
        Assert.True(vm.ShowCurrentAndRenewalPaymentOption);
        // The combined amount is 148.50 due now plus the 123.75 offered when current billing
        // details are missing, giving 272.25.
        Assert.Equal(272.25m, vm.CurrentAndRenewalAmt);
        // The option is checked in a UI-thread action before submitting, so the combined amount is
        // the one saved.
        phone.On(() => vm.CurrentAndRenewalChecked = true).Tap(vm.SubmitPaymentCommand);
        Assert.Equal(272.25m, PaymentState().Amount);
    }

    [Fact]
    public void PayNowWithoutCurrentBillingDetailsOffersTheRenewalAmount()
    {
        // With the first term's billing details null, the amount screen offers 123.75 instead of
        // 148.50.
        var vm = PayNow(p => p.Terms[0].BillingDetails = null).Vm<ChoosePaymentAmountViewModel>();
        Assert.Equal(123.75m, vm.PaymentBillingDetails.AmountDue);
    }

    /// <summary>
    /// At 50, below the balance, the screen warns and moves on. At 742.50 it accepts without a
    /// warning. At 742.51, one cent more, it restricts and stays on the amount screen. At 0 it
    /// warns and ends in a popup titled Error.
    /// </summary>
    [Theory]
    [InlineData("50", true, false, "ChoosePaymentMethodViewModel")]
    [InlineData("742.50", false, false, "ChoosePaymentMethodViewModel")]
    [InlineData("742.51", false, true, "ChoosePaymentAmountViewModel")]
    [InlineData("0", true, false, "Error")]
    public void OtherAmountWarnsBelowTheBalanceAndIsRefusedAboveIt(string amount, bool warning, bool restricted, string outcome)
    {
        var phone = PayNow();
        var vm = phone.Vm<ChoosePaymentAmountViewModel>();
        // Both values are set in one UI-thread action and the app settles before the warning and
        // restriction are read.
        phone.On(() => (vm.OtherAmountChecked, vm.OtherAmount) = (true, decimal.Parse(amount)));
        Assert.Equal(warning, vm.DisplayLessThanFullAmountWarning);
        Assert.Equal(restricted, vm.IsRestrictOtherAmount);
        phone.Tap(vm.SubmitPaymentCommand);
        // The outcome is the popup's title when a popup is on top, otherwise the type name of the
        // screen on top.
        Assert.Equal(outcome, phone.Popup?.Title ?? phone.Top.BindingContext.GetType().Name);
    }

    /// <summary>
    /// AC on DirectAuto, Monthly EFT on Encompass and Auto Pay on JALTARIX count as automatic. Auto
    /// Pay on Encompass does not, nor lower-case auto pay on DirectAuto, so detection depends on
    /// the brand and on letter case. The last row turns the payment schedule flag off and AC is
    /// still detected.
    /// </summary>
    [Theory]
    [InlineData("AC", "DirectAuto", true)]
    [InlineData("Monthly EFT", "Encompass", true)]
    [InlineData("Auto Pay", "JALTARIX", true)]
    [InlineData("Auto Pay", "Encompass", false)]
    [InlineData("auto pay", "DirectAuto", false)]
    [InlineData("AC", "DirectAuto", true, false)]
    public void AutomaticPaymentIsDetectedByCodeAndBrandAndConfirmedBeforePaying(string method, string brand, bool automatic, bool schedule = true)
    {
        var phone = PayNow(p => p.Terms.ForEach(t => t.BillingDetails.PaymentMethod = method), "Brand=" + brand, "FeatureFlags__EnablePaymentSchedule=" + schedule);
        var vm = phone.Vm<ChoosePaymentAmountViewModel>();
        Assert.Equal(automatic ? "Amount Scheduled for Automatic Payment" : "Current amount due", vm.CurrentAmountText);
        phone.Tap(vm.SubmitPaymentCommand);
        // Automatic payers must confirm the scheduled 148.50 on 01/05/2027 before reaching the
        // method screen; others go straight there.
        if (automatic)
        {
            Assert.StartsWith("There is an automatic payment scheduled for", phone.Popup.Description);
            Assert.Contains("148.50 on 01/05/2027", phone.Popup.Description);
            phone.On(phone.Popup.AcceptAction);
        }

        Assert.IsType<ChoosePaymentMethodViewModel>(phone.Top.BindingContext);
    }

    [Fact]
    public void MethodScreenListsCardsDeletesOneAndASelectedCardGoesToSubmission()
    {
        var phone = MethodScreen();
        var vm = phone.Vm<ChoosePaymentMethodViewModel>();
        // The default 1111 leads and 4444 follows. The saved-method limit reports as reached, and
        // Next is disabled while nothing is selected.
        Assert.Equal("1111*,4444", Shown(vm));
        Assert.True(vm.MaxSavedMethods);
        Assert.False(((ICommand)vm.NextCommand).CanExecute(null));

        // Deleting the second card asks for confirmation. Once accepted, the card leaves both the
        // list and the backend, and Next is disabled again because the selected card is gone.
        var expired = vm.PaymentMethods[1];
        phone.Tap(vm.PaymentSelectedCommand, expired).Tap(vm.DeletePaymentMethodCommand, expired);
        Assert.Equal("Confirm Deletion", phone.Popup.Title);
        phone.On(phone.Popup.AcceptAction);
        Assert.Equal("1111*", Shown(vm));
        Assert.False(((ICommand)vm.NextCommand).CanExecute(null));
        Assert.DoesNotContain(Backend.Current.Policy("PA-1000001").PaymentMethods, m => m.Id == "pm-4444");

        // Selecting 1111 stores it as the payment method and opens submission for the full 148.50,
        // so no partial-amount warning shows.
        phone.Tap(vm.PaymentSelectedCommand, vm.PaymentMethods[0]).Tap(vm.NextCommand);
        var submit = phone.Vm<SubmitPaymentViewModel>();
        Assert.Contains("148.50", submit.AmountText);
        Assert.Equal("Visa ending in 1111", submit.PaymentMethodText);
        Assert.False(submit.DisplayLessThanFullAmountWarning);
        Assert.Equal("pm-1111", PaymentState().Method.Id);
        // PayReinstatement sets BillingStandIn.AcceptsPayments to true but this test does not;
        // here the submission is declined and the backend still owes 148.50.
        var done = phone.Tap(submit.SubmitCommand).Vm<PaymentSubmissionConfirmationViewModel>();
        Assert.Equal("Your payment could not be processed.", done.Message);
        Assert.Equal("The payment was not processed. Your bill remains unpaid.", done.Detail);
        Assert.Equal(148.50m, Backend.Current.Policy("PA-1000001").Terms[0].BillingDetails.AmountDue);
    }

    /// <summary>
    /// In row one the default 1111 moves ahead of 2222 and 3333 is not shown. In rows two and three
    /// the bank method 6789 is hidden without the e-check flag, leaving 1111 marked default, and
    /// with the flag it leads as default. In row four an expired 4444 stays first while 1111 is
    /// marked default. In row five, where all three are expired, all are shown and none is default.
    /// </summary>
    [Theory]
    [InlineData("2222 1111* 3333", false, "1111*,2222")]
    [InlineData("1111 6789$*", false, "1111*")]
    [InlineData("1111 6789$*", true, "6789*,1111")]
    [InlineData("4444! 1111", false, "4444,1111*")]
    [InlineData("4444!* 1111! 2222!", false, "4444,1111,2222")]
    public void SavedMethodsPutTheDefaultFirstShowAtMostTwoAndHandleExpiry(string saved, bool eCheck, string shown)
    {
        var phone = MethodScreen(p =>
        {
            // Each entry is four digits followed by optional markers: $ makes it a bank method, *
            // the default, ! expired.
            p.PaymentMethods = saved.Split(' ').Select(s => new PaymentMethodModel
            {
                Id = "pm-" + s[..4], LastFour = s[..4], Type = s.Contains('$') ? "bank" : "card",
                SetAsDefault = s.Contains('*'), IsExpired = s.Contains('!')
            }).ToList();
            // The e-check session value is written before sign-in; rows two and three show that it
            // decides whether the bank method is listed.
            Phone.Service<StateManagerContainer>().Session.SetAsync("ECheckPaymentCacheName", eCheck);
        });
        var vm = phone.Vm<ChoosePaymentMethodViewModel>();
        Assert.Equal(shown, Shown(vm));
        // One visible Default label appears for each starred method.
        Assert.Equal(shown.Count(c => c == '*'), phone.Texts.Count(t => t == "Default"));
        // Next needs a selection, unless every card has expired (then none is the default).
        Assert.Equal(!shown.Contains('*'), ((ICommand)vm.NextCommand).CanExecute(null));
    }

    [Fact]
    public void WhenEveryCardHasExpiredNextAddsANewCardThatBecomesTheDefault()
    {
        var phone = MethodScreen(p => p.PaymentMethods.ForEach(m => m.IsExpired = true));
        var vm = phone.Vm<ChoosePaymentMethodViewModel>();
        // With every saved card expired, Next opens the add-card screen without needing a
        // selection.
        var add = phone.Tap(vm.NextCommand).Vm<AddPaymentMethodViewModel>();
        phone.On(() => (add.CardNumber, add.ExpirationDate) = ("4111 1111 1111 2222", "04/29")).Tap(add.AddCommand);
        Assert.Same(vm, phone.Top.BindingContext);
        // The new card is listed first as the default ahead of 1111, and the expiry 04/29 is
        // stored as 30 April 2029, the last day of that month.
        Assert.Equal("2222*,1111", Shown(vm));
        Assert.Equal(new DateTime(2029, 4, 30), vm.PaymentMethods[0].ExpirationDate);
    }

    [Fact]
    public void AcceptedReinstatementPaymentIsConfirmedAndRecorded()
    {
        var phone = PayReinstatement();
        var done = phone.Vm<PaymentSubmissionConfirmationViewModel>();
        Assert.Equal("Your reinstatement payment was received.", done.Message);
        Assert.Equal("Confirmation number: C900001", done.Detail);
        // The accepted 212.40 appears as the first entry of the lapsed policy's payment history.
        Assert.Equal(212.40m, Backend.Current.Policy("PA-1000002").PaymentHistory[0].PaymentAmount);
        Assert.IsType<DashboardViewModel>(phone.Tap(done.DoneCommand).Top.BindingContext);
    }

    private static Phone PayReinstatement()
    {
        var phone = Phone.Start();
        Backend.Current.Policy("PA-1000002").ESignatureStatus.Required = false;
        Phone.Service<BillingStandIn>().AcceptsPayments = true;
        phone.SignIn("lapsed").Tap(phone.Vm<DashboardViewModel>().PayNowCommand);
        phone.Tap(phone.Vm<ReinstatementViewModel>().PayCommand).Tap(phone.Vm<ChoosePaymentAmountViewModel>().SubmitPaymentCommand);
        var methods = phone.Vm<ChoosePaymentMethodViewModel>();
        phone.Tap(methods.PaymentSelectedCommand, methods.PaymentMethods[0]).Tap(methods.NextCommand);
        return phone.Tap(phone.Vm<SubmitPaymentViewModel>().SubmitCommand);
    }

    /// <summary>
    /// Starts the app with the given settings and lets arrange edit the driver's policy after Start
    /// has reset the backend. It then signs in and taps Pay Now, leaving the amount screen on top.
    /// </summary>
    private static Phone PayNow(Action<PolicyData> arrange = null, params string[] settings)
    {
        var phone = Phone.Start(settings);
        arrange?.Invoke(Backend.Current.Policy("PA-1000001"));
        return phone.SignIn().Tap(phone.Vm<DashboardViewModel>().PayNowCommand);
    }

    /// <summary>
    /// Goes on from PayNow by submitting the default amount, leaving the method screen on top.
    /// </summary>
    private static Phone MethodScreen(Action<PolicyData> arrange = null)
    {
        var phone = PayNow(arrange);
        return phone.Tap(phone.Vm<ChoosePaymentAmountViewModel>().SubmitPaymentCommand);
    }

    /// <summary>
    /// Blocks on the session read of the entry the amount and method screens write as the user
    /// moves on.
    /// </summary>
    private static PaymentModel PaymentState() =>
        Phone.Service<StateManagerContainer>().Session.GetAsync<PaymentModel>("PaymentState").Result;

    /// <summary>
    /// Renders each listed method as its last four digits, with * for the default, joined by
    /// commas, for example "1111*,4444".
    /// </summary>
    private static string Shown(ChoosePaymentMethodViewModel vm) =>
        string.Join(",", vm.PaymentMethods.Select(m => m.LastFour + (m.SetAsDefault ? "*" : "")));
}
