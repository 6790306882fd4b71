/*
 * Drives the dashboard through the Phone helper. Each test starts a fresh backend and app, and
 * edits the stored policy data between Start and SignIn. It then signs in as "driver" (policy
 * PA-1000001) or "lapsed" (PA-1000002) and reads the dashboard view model or taps its commands.
 * Screens opened are read from the binding context of the page on top, and actions that leave the
 * app, such as dialing or opening a file or page, from the text the phone prints. Driver, Lapsed
 * and Open build the recurring setups.
 */
using System.Windows.Input;
using Stubs;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Claims;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Reinstatement;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;
using SyleVel.D2CPlatform.Models.Enums;

namespace Tests;

public class DashboardTests
{
    [Fact]
    public void DashboardShowsThePolicyItsButtonsAgentPaymentsAndSchedule()
    {
        var vm = Phone.Start().SignIn().Vm<DashboardViewModel>();
        Assert.Equal("PA-1000001-01", Assert.Single(vm.MyPolicies).PolicyNumber);
        Assert.True(vm.ButtonBoxIsVisible && vm.IDCardButtonIsVisible && vm.RoadsideButtonIsVisible && vm.ClaimsButtonIsVisible);
        Assert.True(vm.AgentChannelVisibility);
        Assert.Equal("Pat Agent", vm.AgentDetails.Name);
        Assert.True(vm.PaynowIsVisible);
        Assert.Equal("Payment due", vm.PaymentDueMessage);
        Assert.True(vm.NotificationCardIsVisible);
        Assert.Equal("$148.50", vm.NotificationCard.Title);
        Assert.Equal(new[] { 148.50m, 148.50m, 151.00m }, vm.RecentPaymentsModel.Payments.Select(p => p.PaymentAmount));
        Assert.True(vm.IsPaymentScheduleAvailable);
        Assert.Equal(new[] { 148.50m, 123.75m, 123.75m }, vm.ScheduledInstallmentItems.Select(i => i.InvoiceAmount));
        Assert.False(vm.BigRedButtonIsVisible);
    }

    [Fact]
    public void DashboardButtonsOpenTheirScreens()
    {
        var phone = Phone.Start().SignIn();
        var vm = phone.Vm<DashboardViewModel>();
        // Open taps each command, records the screen it pushed and pops it again, so every check
        // below starts on the dashboard.
        Assert.IsType<ChoosePaymentAmountViewModel>(Open(phone, vm.PayNowCommand));
        Assert.IsType<ClaimsViewModel>(Open(phone, vm.ClaimsCommand));
        Assert.IsType<RoadSideSafeLocationPageViewModel>(Open(phone, vm.RoadSideCommand));
        Assert.IsType<AutomaticPaymentsViewModel>(Open(phone, vm.ViewAllPaymentsCommand));
        Assert.IsType<PolicyDetailsViewModel>(Open(phone, vm.PolicyDetailCommand, vm.MyPolicies[0]));
        // The ID card and call commands leave the app instead of pushing a screen, so they are
        // checked in the printed log; the pattern allows any folder before the file name.
        phone.Tap(vm.IDCardCommand).Tap(vm.CallCommand);
        Assert.Matches(@"\[phone\] open file .*IDCard_PA-1000001-01\.pdf", phone.Printed);
        Assert.Contains("[phone] dial 800-555-0100", phone.Printed);
    }

    [Fact]
    public void FlagsOffOpenTheFirstRoadsideScreenAndThePlainPaymentsScreen()
    {
        // Each setting becomes a D2C_ environment variable that overrides the settings file, and
        // with both flags false the same two commands push different screens.
        var phone = Phone.Start("FeatureFlags__RoadsideDay2=false", "FeatureFlags__EnableAutomaticPayments=false").SignIn();
        var vm = phone.Vm<DashboardViewModel>();
        Assert.IsType<RoadSideViewModel>(Open(phone, vm.RoadSideCommand));
        Assert.IsType<PaymentsViewModel>(Open(phone, vm.ViewAllPaymentsCommand));
    }

    [Theory]
    [InlineData(true, 0, "Reinstate Policy", "$212.40")]
    [InlineData(false, 60, "Make A Payment", "$60.00")]
    public void PayNowOnALapsedPolicyOpensReinstatementWithWhatIsOwed(bool eligible, int outstanding, string title, string amount)
    {
        // Row one is an eligible lapsed policy with nothing outstanding, showing the reinstatement
        // title and $212.40 from the backend data. Row two is an ineligible one with 60
        // outstanding, showing Make A Payment for $60.00, the outstanding balance formatted as
        // currency.
        var phone = Lapsed(eligible, outstanding: outstanding);
        Assert.True(phone.Vm<DashboardViewModel>().PaynowIsVisible);
        var vm = phone.Tap(phone.Vm<DashboardViewModel>().PayNowCommand).Vm<ReinstatementViewModel>();
        Assert.Equal(title, vm.Title);
        Assert.Equal(amount, vm.AmountText);
    }

    [Theory]
    [InlineData(true, "[phone] open https://quote.brand.example/requote?policy=PA-1000002")]
    [InlineData(false, "[phone] open https://www.directauto.example/reinstate")]
    public void RestartingAnIneligiblePolicyOpensRequoteOrReinstatementPage(bool requote, string opened)
    {
        // With reinstatement ineligible, the requote flag picks the page Restart opens: the
        // requote link for PA-1000002 when set, the reinstatement page otherwise.
        var phone = Lapsed(eligible: false, requote: requote);
        var vm = phone.Vm<DashboardViewModel>();
        Assert.True(vm.BigRedButtonIsVisible);
        Assert.Equal("Your policy was cancelled. Restart it today to stay covered.", vm.BigRedButtonMessage);
        phone.Tap(vm.RestartPolicyCommand);
        Assert.Contains(opened, phone.Printed);
        // Restarting also hides the banner on the same view model instance.
        Assert.False(vm.BigRedButtonIsVisible);
    }

    [Fact]
    public void CloseHidesTheBigRedButton()
    {
        var phone = Lapsed(eligible: false);
        var vm = phone.Tap(phone.Vm<DashboardViewModel>().CloseCommand).Vm<DashboardViewModel>();
        Assert.False(vm.BigRedButtonIsVisible);
    }

    [Fact]
    public void RequiredSignatureIsPromptedAndOpensSigning()
    {
        // Another user's status is cached first; the session timeout returns to sign-in.
        var phone = Phone.Start().SignIn().On(() => Phone.Service<INavigationService>().NavigateToLoginVM(true, false));
        // Start sets this flag too; it is raised again after the first session ends, ahead of
        // signing in the lapsed user whose signature prompt is asserted below.
        App.ShouldCheckESign = true;
        phone.SignIn("lapsed");
        Assert.Equal("Your policy has documents that need your signature. Please sign them now.", phone.Popup.Description);
        Assert.Equal("Sign Now", phone.Popup.AcceptButtonTitle);
        phone.On(phone.Popup.AcceptAction);
        Assert.Contains("[phone] open https://esign.brand.example/sign?policy=PA-1000002-01", phone.Printed);
        Assert.IsType<DashboardViewModel>(phone.Top.BindingContext);
    }

    [Theory]
    [InlineData("paid in full", false)]
    [InlineData("nothing due", false)]
    [InlineData("ineligible reinstatement", false)]
    [InlineData("outstanding balance", true)]
    public void PayNowShowsOnlyWhenSomethingCanBePaid(string state, bool visible)
    {
        // The two lapsed states sign in as "lapsed" with an ineligible reinstatement and 0 or 60
        // owed, and the other two edit the driver's terms through Driver. Only the 60 owed case
        // has something to pay.
        var phone = state.Contains("reinstatement") || state.Contains("balance")
            ? Lapsed(eligible: false, outstanding: state == "outstanding balance" ? 60m : 0m)
            : Driver(state);
        var vm = phone.Vm<DashboardViewModel>();
        Assert.Equal(visible, vm.PaynowIsVisible);
        Assert.Equal(visible, vm.OutstandingBalanceIsVisible);
        Assert.False(vm.NotificationCardIsVisible);
    }

    [Theory]
    [InlineData("AC", "DirectAuto", false, true)]
    [InlineData("Monthly AutoPay", "Encompass", false, true)]
    [InlineData("Direct Bill", "JALTARIX", true, true)]
    [InlineData("Direct Bill", "Encompass", true, false)]
    [InlineData("Direct Bill", "DirectAuto", null, false)]
    public void PaymentDueTextSaysAutomaticByMethodCodeOrEnrollmentOnTheBrand(string method, string brand, bool? enrolled, bool automatic)
    {
        // Brand goes to Start and the edits follow it, because Start resets Backend.Current.
        var phone = Phone.Start("Brand=" + brand);
        foreach (var term in Backend.Current.Policy("PA-1000001").Terms)
        {
            term.BillingDetails.PaymentMethod = method;
            // A null enrollment removes Flags entirely, so the null-conditional assignment below
            // does nothing. In the rows, AC and Monthly AutoPay count as automatic by code alone,
            // and Direct Bill counts only when enrolled and on JALTARIX, not Encompass.
            term.Flags = enrolled is null ? null : term.Flags;
            term.Flags?.IsEnrolledInAutoPay = enrolled ?? false;
        }

        var vm = phone.SignIn().Vm<DashboardViewModel>();
        Assert.Equal(automatic, vm.IsAutomaticPayment);
        Assert.Equal(automatic ? "Automatic payment due" : "Payment due", vm.PaymentDueMessage);
        // Start clears this value, so a match means signing in stored the term's payment method.
        Assert.Equal(method, App.BillingDetailsPaymentMethod);
    }

    [Theory]
    [InlineData(Channel.DirectToConsumer, "Your policy was cancelled. Call us to get back on the road.")]
    [InlineData(Channel.Agency, "Your commercial policy was cancelled. Contact your agent to restart it.")]
    public void CancelledCommercialPolicyMessageFollowsTheChannel(Channel channel, string message)
    {
        var phone = Phone.Start();
        // The lapsed policy becomes a CV product in the given channel with no signature required,
        // so only the channel varies the message.
        var policy = Backend.Current.Policy("PA-1000002");
        (policy.Terms[0].Product, policy.Terms[0].DistributionChannel, policy.ESignatureStatus.Required) = ("CV", channel, false);
        Assert.Equal(message, phone.SignIn("lapsed").Vm<DashboardViewModel>().BigRedButtonMessage);
    }

    /// <summary>
    /// Edits every term of the driver's policy before sign-in. "paid in full" sets ShowAsPaidInFull
    /// and "nothing due" zeroes AmountDue; any other state keeps the amount and clears the
    /// paid-in-full flag.
    /// </summary>
    private static Phone Driver(string state)
    {
        var phone = Phone.Start();
        foreach (var term in Backend.Current.Policy("PA-1000001").Terms)
        {
            term.Flags.ShowAsPaidInFull = state == "paid in full";
            term.BillingDetails.AmountDue = state == "nothing due" ? 0 : term.BillingDetails.AmountDue;
        }

        return phone.SignIn();
    }

    /// <summary>
    /// Prepares PA-1000002 for the lapsed account with no signature required, so the signature
    /// popup does not cover the dashboard, and with the given reinstatement eligibility,
    /// outstanding balance and requote eligibility.
    /// </summary>
    private static Phone Lapsed(bool eligible, bool requote = true, decimal outstanding = 0)
    {
        var phone = Phone.Start();
        var policy = Backend.Current.Policy("PA-1000002");
        policy.ESignatureStatus.Required = false;
        policy.ReinstatementDetails.IsEligible = eligible;
        policy.ReinstatementDetails.OutstandingBalance = outstanding;
        policy.Requote.IsRequoteEligible = requote;
        return phone.SignIn("lapsed");
    }

    /// <summary>
    /// Taps the command, keeps the binding context of the page then on top, and pops that page
    /// through the navigation service so the next Open starts from the dashboard.
    /// </summary>
    private static object Open(Phone phone, ICommand command, object parameter = null)
    {
        var opened = phone.Tap(command, parameter).Top.BindingContext;
        phone.On(() => Phone.Service<INavigationService>().PopViewModel());
        return opened;
    }
}
