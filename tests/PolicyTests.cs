/*
 * Follows the policy screens with the Phone helper: from the dashboard into policy details and
 * each of its subpages, then into a generated document, and separately into the screen a cancelled
 * account reaches after signing in. Back pops the top screen through the navigation service, so
 * each subpage is opened from policy details again.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Authentication.Login;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.AdditionalProducts;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.CancelledPolicy;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.Coverages;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.Discounts;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.Documents;

namespace Tests;

public class PolicyTests
{
    private static Phone Back(Phone phone) => phone.On(() => Phone.Service<INavigationService>().PopViewModel());

    [Fact]
    public void PolicyDetailsLeadToDiscountsProductsDisclaimerAndDocuments()
    {
        var phone = Phone.Start().SignIn();
        var dashboard = phone.Vm<DashboardViewModel>();
        var details = phone.Tap(dashboard.PolicyDetailCommand, dashboard.MyPolicies[0]).Vm<PolicyDetailsViewModel>();
        Assert.Equal(["Dana Driver", "Sam Driver"], details.Drivers.Select(d => d.Model.FullName));
        Assert.Equal(["BI", "PD", "COMP", "COLL"], details.Coverages.Select(c => c.Name));

        phone.Tap(details.DiscountsCommand);
        Assert.Equal(["Multi-Car", "Safe Driver", "Paperless"], phone.Vm<PolicyDiscountViewModel>().Discounts.Select(d => d.Name));
        Back(phone).Tap(details.AdditionalProductsCommand);
        Assert.Equal("RS-2000001", Assert.Single(phone.Vm<AdditionalProductsDetailViewModel>().Policy.AncillaryProducts).PolicyNumber);
        Back(phone).Tap(details.CoverageDisclaimerCommand);
        Assert.Contains("please contact your Direct Auto agent", phone.Vm<CoverageDisclaimerViewModel>().DisclaimerPt3);

        var list = Back(phone).Tap(details.DocumentsCommand).Vm<PolicyDocumentListViewModel>();
        Assert.Equal(["Declarations Page", "Policy Contract", "Renewal Offer"], list.Documents.Select(d => d.Name));

        // Opening the first document writes a PDF file whose path the page shows as text; the file
        // starts with the PDF header and draws the document's name.
        var document = phone.Tap(list.PolicyDocumentCommand, list.Documents[0]).Vm<PolicyDocumentViewModel>();
        Assert.Contains(document.PDF_Path, phone.Texts);
        var pdf = File.ReadAllText(document.PDF_Path);
        Assert.StartsWith("%PDF", pdf);
        Assert.Contains("(Declarations Page) Tj", pdf);
        // Saving opens that file through the phone, which prints its path.
        phone.Tap(document.SaveDocumentCommand);
        Assert.Contains($"[phone] open file {document.PDF_Path}", phone.Printed);
    }

    [Fact]
    public void CancelledPolicyShowsTheAgentAndCloseReturnsToLogin()
    {
        // The "closed" account signs in to the cancelled-policy screen instead of the dashboard,
        // and one of its visible labels reads N/A.
        var phone = Phone.Start().SignIn("closed");
        var cancelled = phone.Vm<PolicyCancelledViewModel>();
        Assert.Equal("900 Capitol Ave, Springfield, IL 62701", cancelled.Address);
        Assert.Contains("N/A", phone.Texts);
        Assert.StartsWith("Your Policy, PA-1000003-01, has been canceled", cancelled.PolicyMessage);
        Assert.Equal(503, cancelled.FirmId);
        Assert.Equal("Please contact customer service about your policy.", cancelled.DialerText);

        phone.Tap(cancelled.OnCallCommand);
        Assert.Contains("[phone] dial 800-555-0110", phone.Printed);
        // Close returns to login with the password cleared and the login page alone on the
        // navigation stack.
        phone.Tap(cancelled.OnCloseButtonCommand);
        Assert.Equal("", phone.Vm<LoginViewModel>().Password);
        Assert.Single(phone.Stack);

        // A cancelled policy that can be reinstated opens the dashboard instead.
        Assert.IsType<DashboardViewModel>(Phone.Start().SignIn("lapsed").Stack.Single().BindingContext);
    }
}
