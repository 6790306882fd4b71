/*
 * Checks behaviour shared by view models: the contact page's back button, links, calls, version
 * and popping notice, brand rules in ConvertCoverage, per-session caching of e-signature status,
 * and the offline path of ApiInvoker. Await runs an async call through phone.On and hands back its
 * result, and Phone.Service resolves app services such as BaseViewModel after Phone.Start.
 */
using Stubs;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Claims;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace Tests;

public class SharedRulesTests
{
    /// <summary>
    /// Returns whatever the lambda assigned by the time phone.On returns, or default(T) if it had
    /// not.
    /// </summary>
    private static T Await<T>(Phone phone, Func<Task<T>> work)
    {
        T result = default;
        phone.On(async () => result = await work());
        return result;
    }

    [Fact]
    public void SharedLinksCallBackButtonPoppedMessageAndVersion()
    {
        var phone = Phone.Start().SignIn();
        var claims = phone.Tap(phone.Vm<DashboardViewModel>().ClaimsCommand).Vm<ClaimsViewModel>();
        var contact = phone.Tap(claims.ContactClaimsCommand).Vm<ContactClaimsViewModel>();
        // The pushed contact page shows a back button; the claims page beneath does not.
        Assert.True(contact.IsBackButtonVisible);
        Assert.False(claims.IsBackButtonVisible);
        // The version text ends with a space.
        Assert.Equal("v1.0.0 ", contact.AppVersionNumber);

        phone.Tap(contact.TermsAndConditionsCommand).Tap(contact.PrivacySecurityCommand).Tap(contact.CaliforniaPolicyCommand).Tap(contact.CallCommand, "800-555-0100");
        Assert.Contains("[phone] open https://www.directauto.example/terms", phone.Printed);
        // The trailing newline stops the California link, which starts with the same text, from
        // satisfying this check.
        Assert.Contains("[phone] open https://www.directauto.example/privacy\n", phone.Printed);
        Assert.Contains("[phone] open https://www.directauto.example/privacy/california", phone.Printed);
        Assert.Contains("[phone] dial 800-555-0100", phone.Printed);

        var popping = new List<bool>();
        // Records the value of ViewModelPopping each time that property changes, ignoring other
        // properties.
        contact.PropertyChanged += (_, e) => popping.AddRange(e.PropertyName == nameof(contact.ViewModelPopping) ? [contact.ViewModelPopping] : []);
        phone.On(() => Phone.Service<INavigationService>().PopViewModel()).Vm<ClaimsViewModel>();
        // Popping the page raises the flag and then clears it.
        Assert.Equal([true, false], popping);
    }

    [Theory]
    [InlineData("DirectAuto", "SSE", "covb,COVB,UMBLIAB,ONEPROTPREMIER,BI,")]
    [InlineData("Encompass", "Standard", "COVB,UMBLIAB,ONEPROTPREMIER,BI,")]
    [InlineData("Encompass", "sse-plus", "COVB,ONEPROTPREMIER,BI,")]
    [InlineData("JALTARIX360", "Standard", "COVB,BI,")]
    public void ConvertCoverageDropsCoveragesByBrand(string brand, string subProduct, string kept)
    {
        Phone.Start("Brand=" + brand);
        // The last coverage has no name, which is the trailing empty entry in every expected list.
        List<CoverageModel> coverages = [new() { Name = "covb", Limit = "0" }, new() { Name = "COVB", Limit = "250,000" },
            new() { Name = "UMBLIAB", Limit = "0" }, new() { Name = "ONEPROTPREMIER" }, new() { Name = "BI" }, new()];
        var converted = Phone.Service<BaseViewModel>().ConvertCoverage(coverages, new PolicyModel { SubProduct = subProduct });
        // For example, Encompass Standard drops the lowercase covb with limit 0, and sse-plus also
        // drops UMBLIAB.
        Assert.Equal(kept, string.Join(",", converted.Select(c => c.Name)));
    }

    [Fact]
    public void ConvertCoverageWithoutListOrPolicy()
    {
        Phone.Start("Brand=Encompass");
        var vm = Phone.Service<BaseViewModel>();
        Assert.Empty(vm.ConvertCoverage(null, null));
        // With no policy, Encompass keeps UMBLIAB.
        Assert.Equal("UMBLIAB", Assert.Single(vm.ConvertCoverage([new() { Name = "UMBLIAB" }], null)).Name);
    }

    [Fact]
    public void ESignStatusIsCachedForTheSessionPerPolicy()
    {
        var phone = Phone.Start();
        Assert.True(Await(phone, () => Phone.Service<BaseViewModel>().GetESignStatusAsync(2001)).Value.Required);
        Backend.Current.Policy("PA-1000002").ESignatureStatus.Required = false;
        // The backend change is not seen, so the first answer for 2001 is reused; 1001 gets its
        // own lookup.
        Assert.True(Await(phone, () => Phone.Service<BaseViewModel>().GetESignStatusAsync(2001)).Value.Required);
        Assert.False(Await(phone, () => Phone.Service<BaseViewModel>().GetESignStatusAsync(1001)).Value.Required);
    }

    [Fact]
    public void ESignStatusFailuresAreAnsweredLoggedAndNotCached()
    {
        var phone = Phone.Start();
        var vm = Phone.Service<BaseViewModel>();
        var failed = Await(phone, () => vm.GetESignStatusAsync(9999));
        Assert.False(failed.Successful);
        Assert.Null(failed.Value);
        Assert.Equal(["No policy with id 9999."], failed.Messages);
        Assert.Contains("Failed to load e-signature status in BaseViewModel. The error message was: No policy with id 9999.", phone.Printed);
        // A failed lookup does not stop a later call for another policy.
        Assert.True(Await(phone, () => vm.GetESignStatusAsync(2001)).Value.Required);
    }

    [Fact]
    public void OfflineShowsTheNoConnectionPopupAndApiInvokerAnswersNullWithoutAwaitingTheCall()
    {
        var phone = Phone.Start();
        Backend.Current.Device.Online = false;
        // Signing in offline shows the no-connection popup.
        Assert.Equal("No Internet Connection", phone.SignIn().Popup.Title);
        var vm = Phone.Service<BaseViewModel>();
        // Offline, ApiInvoker answers null even for a faulted task, without throwing.
        Assert.Null(Await(phone, () => vm.ApiInvoker(Task.FromException<GenericResponse>(new HttpRequestException("no route")))));
        Backend.Current.Device.Online = true;
        var answer = new GenericResponse { Successful = true };
        // Online, it returns the call's own response object.
        Assert.Same(answer, Await(phone, () => vm.ApiInvoker(Task.FromResult(answer))));
    }
}
