/*
 * Drives the app end to end through the Phone test object. Each test starts the app, optionally
 * signs in, reaches a page by pushing the hamburger menu and tapping an entry, then taps commands
 * on that page's view model. Results are read back from the view model on top, the visible texts,
 * the current popup and the Printed log, where device actions such as opening a link, dialling,
 * copying to the clipboard or a fingerprint prompt appear as lines. Backend.Current holds the
 * backend data and device state. Tests change it before sign-in to shape what the app reads, or
 * between taps to change what the next command meets.
 */
using Stubs;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Authentication.ChangePassword;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Authentication.Login;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Claims;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.ContactUs;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Notifications;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.PrivacyLegal;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Profile;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Security;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Settings;
using SyleVel.D2CPlatform.Models.Enums;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using static SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard.HamburgerMenuViewModel;

namespace Tests;

public class AccountTests
{
    /// <summary>
    /// Opens a menu page the way a user does. The menu view model is pushed inside phone.On like
    /// the other app calls, then its OnMenuItemCommand is tapped with the page type, and the phone
    /// from Tap is returned so calls can chain.
    /// </summary>
    private static Phone Menu(Phone phone, MenuPageTypes page)
    {
        phone.On(() => Phone.Service<INavigationService>().PushViewModel<HamburgerMenuViewModel>());
        return phone.Tap(phone.Vm<HamburgerMenuViewModel>().OnMenuItemCommand, page);
    }

    /// <summary>
    /// Confirms the current popup by running its AcceptAction through phone.On, and returns the
    /// phone so a test can chain the next tap or check.
    /// </summary>
    private static Phone Accept(Phone phone) => phone.On(phone.Popup.AcceptAction);

    [Fact]
    public void NotificationsListEditDetailAndActions()
    {
        var phone = Menu(Phone.Start().SignIn(), MenuPageTypes.Notifications);
        var list = phone.Vm<NotificationsViewModel>();
        // The three titles are compared in order, so any change in how the list orders
        // notifications fails this check.
        Assert.Equal(["Payment due", "Your renewal is ready", "Roadside assistance"], list.Notifications.Select(n => n.Title));
        phone.Tap(list.EditNotificationsCommand);
        Assert.True(list.Editable);
        // The summary text is expected among the visible texts after edit mode has been switched
        // on.
        Assert.Contains("$148.50 is due on 01/05/2027.", phone.Texts);

        // Notifications 1 and 2 do not open a detail page: the list stays on top after each tap,
        // and the second one instead sends a link open to the device.
        phone.Tap(list.NotificationDetailCommand, list.Notifications[1]);
        Assert.Same(list, phone.Top.BindingContext);
        phone.Tap(list.NotificationDetailCommand, list.Notifications[2]);
        Assert.Contains("[phone] open https://www.brand.example/roadside", phone.Printed);
        Assert.Same(list, phone.Top.BindingContext);

        // Only the first notification pushes a detail page. Its message fills in the amount, the
        // policy term number and the due date, and its action opens the payment link.
        var detail = phone.Tap(list.NotificationDetailCommand, list.Notifications[0]).Vm<NotificationDetailViewModel>();
        Assert.Equal("A payment of $148.50 for policy PA-1000001-01 is due on 01/05/2027.", detail.Notification.Message);
        Assert.True(detail.IsActionAvailable);
        phone.Tap(detail.NotificationCommand);
        Assert.Contains("[phone] open https://www.brand.example/pay", phone.Printed);
    }

    [Fact]
    public void AppDownNoticeAtStartOffersLinksAndCloses()
    {
        // The configure delegate sets the down status before the app starts, so the status notice
        // is the page found on top at start.
        var phone = Phone.Start(backend => backend.Data.AppStatus.Down = true);
        var notice = phone.Vm<GeneralAppStatusNotificationViewModel>();
        Assert.Contains("Direct Auto is unavailable right now. Please try again later.", phone.Texts);
        Assert.DoesNotContain("A new version of the app is available.", phone.Texts);
        // With the app down, neither update flag is set.
        Assert.False(notice.ShowAppUpdateNotification || notice.ShowAppUpdateNotRequiredNotification);
        // Both link commands are chained on one phone, and each must log its own link open. Close
        // is then expected to leave the login page on top; the final Vm call's value is not used.
        phone.Tap(notice.NavigateToSiteCommand).Tap(notice.NavigateToEServiceCommand);
        Assert.Contains("[phone] open https://play.google.example/store/apps/directauto", phone.Printed);
        Assert.Contains("[phone] open https://eservice.directauto.example/", phone.Printed);
        phone.Tap(notice.CloseCommand).Vm<LoginViewModel>();
    }

    /// <summary>
    /// Neither row has the app down, so the flags follow the two versions alone. Equal minimum and
    /// latest versions (2.0.0, 2.0.0) give only the update flag, while a latest above the minimum
    /// (1.0.0, 1.1.0) sets both flags.
    /// </summary>
    [Theory]
    [InlineData(false, "2.0.0", "2.0.0", true, false)]
    [InlineData(false, "1.0.0", "1.1.0", true, true)]
    public void AppStatusReasonSetsTheUpdateFlags(bool down, string minimum, string latest, bool update, bool notRequired)
    {
        // The tuple assignment sets all three status fields in the one delegate, before the app
        // starts.
        var notice = Phone.Start(backend => (backend.Data.AppStatus.Down, backend.Data.AppStatus.MinimumVersion, backend.Data.AppStatus.LatestVersion) = (down, minimum, latest))
            .Vm<GeneralAppStatusNotificationViewModel>();
        Assert.Equal(update, notice.ShowAppUpdateNotification);
        Assert.Equal(notRequired, notice.ShowAppUpdateNotRequiredNotification);
        // DownMessage starts with the unavailable text in both rows, so it is filled whether or
        // not the app is down.
        Assert.StartsWith("Direct Auto is unavailable", notice.DownMessage);
    }

    [Fact]
    public void ContactClaimsDialsOrFallsBackToTheClipboard()
    {
        var phone = Phone.Start().SignIn();
        phone.Tap(phone.Vm<DashboardViewModel>().ClaimsCommand).Tap(phone.Vm<ClaimsViewModel>().ContactClaimsCommand);
        var claims = phone.Vm<ContactClaimsViewModel>();
        phone.Tap(claims.PlaceCallCommand);
        Assert.Contains("[phone] dial 800-555-0120", phone.Printed);

        // Changing the device after the first call affects only later taps: with dialling
        // unavailable, the same command raises a popup instead, and its decline button reads
        // Cancel.
        Backend.Current.Device.CanDial = false;
        phone.Tap(claims.PlaceCallCommand);
        Assert.Equal("Cancel", phone.Popup.DeclineButtonTitle);
        // Accepting the first popup copies the number to the clipboard and leads to a second popup
        // with a Close button. Accepting that one must leave the contact page on top.
        Accept(phone);
        Assert.Contains("[phone] clipboard 800-555-0120", phone.Printed);
        Assert.Equal("Close", phone.Popup.AcceptButtonTitle);
        Accept(phone).Vm<ContactClaimsViewModel>();
    }

    /// <summary>
    /// Each row sets the brand, the CV feature flag, and the first term's product and channel, then
    /// expects the agent view, the general contact view or neither. For JALTARIX, PPA through
    /// Agency and CV direct-to-consumer with the flag on give the agent view. JALTARIX360 on
    /// Agency, PPA direct, CV with the flag off and channel NotSet give the general view.
    /// DirectAuto and Encompass show neither.
    /// </summary>
    [Theory]
    [InlineData("DirectAuto", "PPA", Channel.Agency, true, false, false)]
    [InlineData("Encompass", "PPA", Channel.Agency, true, false, false)]
    [InlineData("JALTARIX", "PPA", Channel.Agency, true, true, false)]
    [InlineData("JALTARIX360", "CV", Channel.Agency, true, false, true)]
    [InlineData("JALTARIX", "PPA", Channel.DirectToConsumer, true, false, true)]
    [InlineData("JALTARIX", "CV", Channel.DirectToConsumer, true, true, false)]
    [InlineData("JALTARIX", "CV", Channel.DirectToConsumer, false, false, true)]
    [InlineData("JALTARIX", "CV", Channel.NotSet, true, false, true)]
    public void ContactUsFlagsFollowBrandProductAndChannel(string brand, string product, Channel channel, bool cvFlag, bool agentView, bool general)
    {
        // Settings are passed as Key=Value strings. The CV flag is true in the DirectAuto and
        // Encompass rows, and those rows still show neither view.
        var phone = Phone.Start("Brand=" + brand, "FeatureFlags__EnableCVPolicy=" + cvFlag);
        // The first term is changed after start but before SignIn, so its product and channel are
        // already set when the signed-in pages are built.
        var term = Backend.Current.Policy("PA-1000001").Terms[0];
        (term.Product, term.DistributionChannel) = (product, channel);
        var contact = Menu(phone.SignIn(), MenuPageTypes.ContactUs).Vm<ContactUsViewModel>();
        Assert.Equal(agentView, contact.ShouldDisplayAgentViewControl);
        Assert.Equal(general, contact.ShouldDisplay);
        // Agent details are expected for both JALTARIX brands whatever the view flags say, and
        // null for the other brands. The confirmation dialog flag is set only for Encompass.
        Assert.Equal(brand.StartsWith("JALTARIX") ? "Pat Agent" : null, contact.AgentDetails?.Name);
        Assert.Equal(brand == "Encompass", contact.ShowConfDialog);
        // The agent's address is expected as three newline-separated lines, secondary line
        // included, and only when the agent view is shown.
        Assert.Equal(agentView, phone.Texts.Contains("200 Main St\nSuite 4\nSpringfield, IL 62701"));
        // Brands without agent details pass a null number. The expected dial follows the brand
        // alone, not the view flags.
        phone.Tap(contact.CallCommand, contact.AgentDetails?.PhoneNumber);
        Assert.Equal(brand.StartsWith("JALTARIX"), phone.Printed.Contains("[phone] dial 217-555-0142"));
    }

    [Fact]
    public void PrivacyAndLegalItemsOpenTheirLinks()
    {
        var phone = Menu(Phone.Start().SignIn(), MenuPageTypes.PrivacyLegal);
        var privacy = phone.Vm<PrivacyLegalViewModel>();
        // Item1 is each menu tuple's label, and the order is checked as well.
        Assert.Equal(["Privacy Policy", "Terms and Conditions", "California Privacy"], privacy.MenuItems.Select(i => i.Item1));
        privacy.MenuItems.ForEach(item => phone.Tap(privacy.OnMenuItemCommand, item));
        // This check ends with a newline because the plain privacy link is a prefix of the
        // California one; without it, the California line alone would satisfy the assertion.
        Assert.Contains("[phone] open https://www.directauto.example/privacy\n", phone.Printed);
        Assert.Contains("[phone] open https://www.directauto.example/terms", phone.Printed);
        Assert.Contains("[phone] open https://www.directauto.example/privacy/california", phone.Printed);
    }

    [Fact]
    public void ProfileShowsContactAndEditsThroughTheBridgePage()
    {
        var phone = Menu(Phone.Start().SignIn(), MenuPageTypes.Profile);
        var profile = phone.Vm<UserProfileViewModel>();
        Assert.Equal("dana.driver@mail.example", profile.EmailAddress);
        // The profile joins its address lines with CRLF, unlike the newline-only agent address of
        // the contact page.
        Assert.Equal("12 Elm St\r\nSpringfield, IL 62704", profile.Address);
        Assert.Contains("(217) 555-0123", phone.Texts);
        // With the default brand, the profile has no agent details.
        Assert.Null(profile.AgentDetails);

        // The backend email changes before the edit, so the later check shows that the profile
        // page on top after the web round trip carries the backend's new value.
        Backend.Current.Policy("PA-1000001").Terms[0].ContactInformation.EmailAddress = "dana@new.example";
        phone.Tap(profile.EditProfileTapped);
        Assert.Equal("Edit Profile", phone.Popup.Title);
        Accept(phone);
        // Accepting the popup starts a web authentication at the user's bridge link, carrying a
        // token and a page parameter and naming the return link.
        Assert.Contains("[phone] web authenticate https://sso.brand.example/sso-redirect?Token=dana-7f3a&page=ContactInformation, back at https://app.directauto.example/contact-preferences/done", phone.Printed);
        Assert.Equal("dana@new.example", phone.Vm<UserProfileViewModel>().EmailAddress);

        // With no bridge link on the user, the same tap gives a not-found popup.
        Backend.Current.User("driver").SelfServiceBridgeUrl = null;
        phone.Tap(profile.EditProfileTapped);
        Assert.Equal("Page Not Found", phone.Popup.Title);
    }

    /// <summary>
    /// Both rows have agent details. Only JALTARIX on the Digital channel gets the agent view;
    /// JALTARIX360 on Agency does not.
    /// </summary>
    [Theory]
    [InlineData("JALTARIX", Channel.Digital, true)]
    [InlineData("JALTARIX360", Channel.Agency, false)]
    public void ProfileAgentViewForJaltarixBrandsByChannel(string brand, Channel channel, bool agentView)
    {
        var phone = Phone.Start("Brand=" + brand);
        Backend.Current.Policy("PA-1000001").Terms[0].DistributionChannel = channel;
        var profile = Menu(phone.SignIn(), MenuPageTypes.Profile).Vm<UserProfileViewModel>();
        Assert.Equal("Pat Agent", profile.AgentDetails.Name);
        Assert.Equal(agentView, profile.ShouldDisplayAgentViewControl);
    }

    [Fact]
    public void SecurityOffersChangePasswordAndBiometricSignIn()
    {
        var phone = Menu(Phone.Start().SignIn(), MenuPageTypes.Settings);
        var settings = phone.Vm<SettingsViewModel>();
        // Settings has exactly one item here, and tapping it opens the security page.
        var security = phone.Tap(settings.OnMenuItemCommand, settings.MenuItems.Single()).Vm<SecurityViewModel>();
        var local = Phone.Service<StateManagerContainer>().Local;
        // Reads the stored enrolment flag from local state, blocking on the async call so it can
        // be used inside assertions.
        bool Stored() => local.GetAsync<bool>("BiometricEnrollment").GetAwaiter().GetResult();

        // Turning the toggle on prompts for a fingerprint and stores true once the device accepts
        // it.
        phone.On(() => security.IsBiometricsToggled = true);
        Assert.True(security.IsBiometricsToggled && Stored());
        // The split length is the number of fingerprint prompts so far plus one; only its
        // comparison below matters.
        var prompts = phone.Printed.Split("[phone] fingerprint").Length;
        // Leaving and reopening the page must show the toggle on from storage without a new
        // prompt, which the unchanged count confirms.
        phone.On(() => Phone.Service<INavigationService>().PopViewModel()).Tap(settings.OnMenuItemCommand, settings.MenuItems.Single());
        security = phone.Vm<SecurityViewModel>();
        Assert.True(security.IsBiometricsToggled);
        Assert.Equal(prompts, phone.Printed.Split("[phone] fingerprint").Length);
        phone.On(() => security.IsBiometricsToggled = false);
        // With the device refusing the fingerprint, turning the toggle on is undone and nothing is
        // stored.
        Backend.Current.Device.FingerprintAccepts = false;
        phone.On(() => security.IsBiometricsToggled = true);
        Assert.False(security.IsBiometricsToggled || Stored());
        // With no fingerprint available, the attempt raises a popup and again leaves both the
        // toggle and the stored flag off.
        Backend.Current.Device.FingerprintAvailable = false;
        phone.On(() => security.IsBiometricsToggled = true);
        Assert.Equal("No fingerprint is registered on this device.", phone.Popup.Description);
        Assert.False(security.IsBiometricsToggled || Stored());

        // The popup is accepted before the security page's only item is tapped, and that item
        // opens change password.
        Accept(phone).Tap(security.OnMenuItemCommand, Assert.Single(security.MenuItems)).Vm<ChangePasswordViewModel>();
    }

    [Fact]
    public void ChangePasswordFlagOffHidesSecurityAndChangePassword()
    {
        // With this flag off, Settings lists nothing, and the security page pushed directly has no
        // items either.
        var phone = Menu(Phone.Start("FeatureFlags__DisplayChangePasswordOnMenu=false").SignIn(), MenuPageTypes.Settings);
        Assert.Empty(phone.Vm<SettingsViewModel>().MenuItems);
        phone.On(() => Phone.Service<INavigationService>().PushViewModel<SecurityViewModel>());
        Assert.Empty(phone.Vm<SecurityViewModel>().MenuItems);
    }

    [Fact]
    public void SettingsDarkModeAndMenuLinks()
    {
        var phone = Menu(Phone.Start().SignIn(), MenuPageTypes.Settings);
        var settings = phone.Vm<SettingsViewModel>();
        Assert.Equal("Security", Assert.Single(settings.MenuItems).Item1);
        // The toggle sets both the app's static dark mode flag and the application theme; turning
        // it off gives Light.
        phone.On(() => settings.DarkModeApplied = true);
        Assert.True(App.IsDarkModeEnabled);
        Assert.Equal(AppTheme.Dark, Application.Current.UserAppTheme);
        phone.On(() => settings.DarkModeApplied = false);
        Assert.Equal(AppTheme.Light, Application.Current.UserAppTheme);

        // Press is given label text rather than a command, so these checks depend on the labels as
        // displayed.
        phone.Press("Terms and Conditions").Press("California Privacy Notice");
        Assert.Contains("[phone] open https://www.insurer.example/terms-and-conditions", phone.Printed);
        Assert.Contains("[phone] open https://privacy.insurer.example/ca-notice-at-collection", phone.Printed);
    }
}
