/*
 * Drives the roadside assistance flow end to end through Phone, which signs in, presses labelled
 * buttons, taps commands and exposes the page stack, popups, on-screen texts and printed device
 * actions, while Backend.Current holds the policies, device state and submitted requests the app
 * sees. Starting with DayOne turns RoadsideDay2 off, so the start screen lists vehicles and leads
 * straight to contact info; without it the user first answers the safety and situation questions.
 * Private helpers walk to the common screens, fill the contact form, pick a searched place and
 * check the refused case, and each test asserts what was shown, dialled or sent.
 */
using Services.Models;
using Stubs;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.AccidentChecklist;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Claims;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

namespace Tests;

public class RoadsideTests
{
    /// <summary>
    /// Passed to Phone.Start as a Name=Value setting; tests started without it take the question
    /// flow instead.
    /// </summary>
    private const string DayOne = "FeatureFlags__RoadsideDay2=false";

    [Fact]
    public void StartListsOnlyPpaVehiclesCalls911OpensTheChecklistAndContactInfo()
    {
        var phone = Phone.Start(DayOne);
        // The added vehicle has type "CV" and is left off the start list below, which still shows
        // only the two vehicles already on the policy.
        Backend.Current.Policy("PA-1000001").Terms[0].Vehicles.Add(new() { Type = "CV", Make = "Isuzu", Model = "NPR", Year = 2021 });
        var start = Roadside(phone.SignIn()).Vm<RoadSideViewModel>();
        // Each vehicle shows as year, make and model, in this order.
        Assert.Equal(["2020 Ford F-150", "2018 Honda Civic"], start.Vehicles.Select(v => v.FullName));
        // With active road coverage, no cancellation or no-coverage message mentioning the policy
        // is on screen.
        Assert.DoesNotContain(phone.Texts, t => t.Contains("policy"));

        phone.Press("Call 911");
        Assert.Contains("[phone] dial 911", phone.Printed);
        phone.Press("Accident Checklist").Vm<AccidentChecklistViewModel>();
        // Popping the checklist returns to the start screen, whose vehicle buttons still work and
        // lead to contact info.
        phone.On(() => Phone.Service<INavigationService>().PopViewModel());
        phone.Press("2018 Honda Civic").Vm<DriverContactInfoViewModel>();
    }

    [Fact]
    public void ContactInfoWithNamesAndPhoneGoesToServiceTypeOnDayOne()
    {
        var contact = ToContactInfo(Phone.Start(DayOne), out var phone);
        Fill(contact, "Dana", "Driver", "(217) 555-0123");
        // On day one a valid form moves on to choosing the service type rather than to a map.
        phone.Tap(contact.NextCommand).Vm<ServiceTypeViewModel>();
    }

    [Fact]
    public void LocationScreenSubmitsThePickedPlaceWithTheNoteOnDayOne()
    {
        var contact = ToContactInfo(Phone.Start(DayOne), out var phone);
        Fill(contact, "Dana", "Driver", "(217) 555-0123");
        // Jump Start opens the map, which shows Current Location until a place is picked.
        var map = phone.Tap(contact.NextCommand).Press("Jump Start").Vm<RoadSideMapViewModel>();
        Assert.Equal("Current Location", map.LocationText);
        Pick(phone, map.OpenPlaceSearchPage, "Elm Street Auto Repair");
        Assert.Equal("Elm Street Auto Repair", map.LocationText);
        map.DriverNote = "Blue Civic by the north gate";
        // With contact info already collected on day one, confirming the location submits the
        // request directly.
        phone.Tap(map.ConfirmLocationCommand);

        Assert.Equal("Request number: 70001", phone.Vm<RoadSideConfirmDropViewModel>().CallID);
        var sent = Backend.Current.Data.Roadside.Requests.Single().Request;
        // The service is sent by code, here JS for Jump Start, together with the driver note and
        // the picked vehicle's model.
        Assert.Equal(("JS", "Blue Civic by the north gate", "Civic"), (sent.Service.Name, sent.Service.Notes, sent.Vehicle.Model));
        // The service location carries the picked place's coordinates as strings, plus the
        // contact's first and last name joined by a space and the typed phone.
        Assert.Equal(("39.798", "-89.662", "Dana Driver", "(217) 555-0123"),
            (sent.ServiceLocation.Latitude, sent.ServiceLocation.Longitude, sent.ServiceLocation.Name, sent.ServiceLocation.Phone));
    }

    [Fact]
    public void LocationSearchListsPlacesNearestFirstAndHandsThePickBack()
    {
        var map = ToServiceScreen(Phone.Start(), "Flat Tire", out var phone).Vm<RoadSideMapViewModel>();
        var search = phone.On(map.OpenPlaceSearchPage).Vm<LocationSearchViewModel>();
        phone.On(() => search.PickupText = "Springfield");
        // Places are ordered by ascending distance and DistanceString holds two decimals followed
        // by "mi".
        Assert.Equal(new[] { "Downtown Payment Center 0.54 mi", "Elm Street Auto Repair 1.29 mi", "North Grand Pay Point 2.37 mi", "Capital Towing 3.05 mi", "Southeast Pay Point 6.95 mi" },
            search.Places.Select(p => $"{p.MainText} {p.DistanceString}"));

        // Picking the fourth place pops the search page and hands the place to the map that opened
        // it, not to a new map.
        phone.Tap(search.GetPlaceDetailCommand, search.Places[3]);
        Assert.Same(map, phone.Vm<RoadSideMapViewModel>());
        Assert.Equal("Capital Towing", map.LocationText);
        // In the question flow, confirming the map asks for contact info; popping back and
        // searching again shows a second pick still reaches the same map.
        phone.Tap(map.ConfirmLocationCommand).Vm<DriverContactInfoViewModel>();
        phone.On(() => Phone.Service<INavigationService>().PopViewModel());
        Pick(phone, map.OpenPlaceSearchPage, "Elm Street Auto Repair");
        Assert.Equal("Elm Street Auto Repair", map.LocationText);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TowNeedsADropOffThenContactInfoSubmitsTheRequest(bool refused)
    {
        // refused makes the backend turn requests down; a confirmed tow pickup leads to the
        // drop-off screen.
        var drop = ToServiceScreen(Phone.Start(backend => backend.Data.Roadside.Unavailable = refused), "Tow", out var phone).Tap(phone.Vm<RoadSideMapViewModel>().ConfirmLocationCommand).Vm<RoadSideDropOffViewModel>();
        Assert.Equal("Search for a drop-off location", drop.LocationText);
        // Confirming before any drop-off place is picked raises a required-field popup and stays
        // on the screen.
        phone.Tap(drop.ConfirmLocationCommand);
        Assert.Equal("Drop off location field is required.", phone.Popup.Description);
        phone.On(phone.Popup.AcceptAction);

        Pick(phone, drop.OpenPlaceSearchPage, "Capital Towing");
        Backend.Current.Device.LocationOn = false; // a failed GPS lookup keeps the picked place
        // Tapping the location entry asks for a GPS fix; with location off it fails with a popup,
        // which is dismissed.
        phone.Tap(drop.LocationEntryTapped).On(phone.Popup.AcceptAction);
        Backend.Current.Device.LocationOn = true;
        Assert.Equal("Capital Towing", drop.LocationText);
        var contact = phone.Tap(drop.ConfirmLocationCommand).Vm<DriverContactInfoViewModel>();
        Fill(contact, "Dana", "Driver", "(217) 555-0123");
        // In the question flow a tow is submitted from the contact screen, so a refusal leaves
        // that screen on top.
        phone.Tap(contact.NextCommand);
        if (Refused(phone, contact, refused))
        {
            return;
        }

        Assert.Equal("Request number: 70001", phone.Vm<RoadSideConfirmDropViewModel>().CallID);
        var sent = Backend.Current.Data.Roadside.Requests.Single().Request;
        // A tow is sent as LDT, and KeyLocDesc carries the "With me" keys answer given in
        // ToServiceScreen.
        Assert.Equal(("LDT", "With me", "F-150"), (sent.Service.Name, sent.Service.KeyLocDesc, sent.Vehicle.Model));
        // The drop-off uses the picked garage's coordinates and the contact's name.
        Assert.Equal(("39.76", "-89.6", "Dana Driver"), (sent.DropOffLocation.Latitude, sent.DropOffLocation.Longitude, sent.DropOffLocation.Name));
        Assert.Equal(("39.7817", "Dana Driver", "(217) 555-0123"), (sent.ServiceLocation.Latitude, sent.ServiceLocation.Name, sent.ServiceLocation.Phone));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FlatbedDropOffSubmitsDirectlyOnDayOne(bool refused)
    {
        var contact = ToContactInfo(Phone.Start(backend => backend.Data.Roadside.Unavailable = refused, DayOne), out var phone);
        Fill(contact, "Dana", "Driver", "(217) 555-0123");
        // On day one the order is contact info, service type, pickup map, then drop-off.
        phone.Tap(contact.NextCommand).Press("Flatbed Tow").Tap(phone.Vm<RoadSideMapViewModel>().ConfirmLocationCommand);
        var drop = phone.Vm<RoadSideDropOffViewModel>();
        Pick(phone, drop.OpenPlaceSearchPage, "Elm Street Auto Repair");
        // For a day-one flatbed, confirming the drop-off submits the request, so a refusal leaves
        // the drop-off screen on top.
        phone.Tap(drop.ConfirmLocationCommand);
        if (Refused(phone, drop, refused))
        {
            return;
        }

        Assert.Equal("Request number: 70001", phone.Vm<RoadSideConfirmDropViewModel>().CallID);
        var sent = Backend.Current.Data.Roadside.Requests.Single().Request;
        // Flatbed is sent as FB, with Elm Street Auto Repair's coordinates as the drop-off.
        Assert.Equal(("FB", "39.798", "-89.662"), (sent.Service.Name, sent.DropOffLocation.Latitude, sent.DropOffLocation.Longitude));
    }

    [Fact]
    public void WithoutAGpsFixTheMapSaysTheLocationIsUnknownUntilAPlaceIsPicked()
    {
        ToServiceScreen(Phone.Start(backend => backend.Device.LocationOn = false), "Flat Tire", out var phone);
        var map = Assert.IsType<RoadSideMapViewModel>(phone.Stack[^1].BindingContext);
        Assert.Equal("Location Unknown", phone.Popup.Title);
        // Confirming with neither a fix nor a picked place repeats the Location Unknown popup
        // instead of moving on.
        phone.On(phone.Popup.AcceptAction).Tap(map.ConfirmLocationCommand);
        Assert.Equal("Location Unknown", phone.Popup.Title);
        phone.On(phone.Popup.AcceptAction);
        Pick(phone, map.OpenPlaceSearchPage, "Capital Towing");
        // After a pick, a failed GPS retry is dismissed and the picked place alone is enough to
        // reach contact info.
        phone.Tap(map.LocationEntryTapped).On(phone.Popup.AcceptAction);
        phone.Tap(map.ConfirmLocationCommand).Vm<DriverContactInfoViewModel>();
    }

    [Fact]
    public void ConfirmationShowsTheCallIdRefreshesTheEtaCallsAndGoesBackToTheDashboard()
    {
        var phone = Phone.Start();
        // Once the confirmation has shown its first ETA, the backend's ETA changes before the 5-second tick.
        Phone.Service<IMessagingCenterWrapper>().Subscribe<RoadSideConfirmDropViewModel, GeoCodeLocation>(this, "DropLocationUpdate",
            (_, _) => Backend.Current.Data.Roadside.EtaMinutes = 20);
        // ToServiceScreen signs in on the phone started above, so the subscription is in place
        // before the confirmation appears.
        var contact = ToServiceScreen(phone, "Jump Start", out _).Tap(phone.Vm<RoadSideMapViewModel>().ConfirmLocationCommand).Vm<DriverContactInfoViewModel>();
        Fill(contact, "Dana", "Driver", "(217) 555-0123");
        var confirm = phone.Tap(contact.NextCommand).Vm<RoadSideConfirmDropViewModel>();
        // The first text is skipped; the next two are the call ID and the ETA of 20 minutes set by
        // the handler above.
        Assert.Equal(["Request number: 70001", "Estimated arrival: 20 minutes"], phone.Texts.Skip(1).Take(2));
        Backend.Current.Data.Roadside.EtaMinutes = 12;
        // Refresh fetches the ETA again, so the backend's new 12 minutes shows.
        phone.Press("Refresh");
        Assert.Equal("Estimated arrival: 12 minutes", confirm.ArrivalTime);

        // Cancelling only points the user to a phone number, which accepting the popup dials.
        phone.Tap(confirm.CancelCommand);
        Assert.Equal("If you would like to cancel your service request, please call 800-555-0130", phone.Popup.Description);
        phone.On(phone.Popup.AcceptAction);
        Assert.Contains("[phone] dial 800-555-0130", phone.Printed);
        // With dialling unavailable, the number is copied to the clipboard and a popup says so.
        Backend.Current.Device.CanDial = false;
        phone.Tap(confirm.CallDriverCommand);
        Assert.Contains("[phone] clipboard 800-555-0130", phone.Printed);
        Assert.Equal("Number copied to clipboard", phone.Popup.Title);
        phone.On(phone.Popup.AcceptAction);

        // Back leaves the dashboard as the only page.
        phone.Tap(confirm.OnBackCommand);
        Assert.Single(phone.Stack);
        Backend.Current.Data.Roadside.EtaMinutes = 30; // the confirmation left, its polling stopped
        // Waits half a second past the 5-second tick, so a poll still running would have fetched
        // the 30 minutes.
        Thread.Sleep(5500);
        Roadside(phone).Vm<DashboardViewModel>();
        Assert.Equal("Estimated arrival: 12 minutes", confirm.ArrivalTime);
    }

    [Fact]
    public void NotSafeOffersA911Call()
    {
        var phone = Roadside(Phone.Start().SignIn());
        Assert.Equal("Are you in a safe location?", phone.Texts.First());
        // Answering No to being safe opens the 911 screen, whose call button dials.
        phone.Press("No").Press("Call 911").Vm<RoadSideCall911ViewModel>();
        Assert.Contains("[phone] dial 911", phone.Printed);
    }

    [Fact]
    public void QuestionsComeOneAtATimeTheKeysQuestionClosesAndAnAccidentLeadsToTheSafeLocationScreen()
    {
        var phone = ToQuestions(Phone.Start());
        // Each question is the only text on the screen.
        Assert.Equal("Was your vehicle in an accident?", Assert.Single(phone.Texts));
        Assert.Equal("Is your vehicle on a highway, in a parking garage or off the road?", Assert.Single(phone.Press("No").Texts));
        // Two Noes reach the final questions screen, which asks where the keys are.
        Assert.Equal("Roadside Assistance", phone.Press("No").Vm<RoadsideFinalQuestionsViewModel>().Title);
        Assert.Equal("Where are your keys?", Assert.Single(phone.Texts));
        phone.On(() => Phone.Service<INavigationService>().PopViewModel()).On(() => Phone.Service<INavigationService>().PopViewModel());

        // A Yes to the accident question ends on the safe location screen, titled with the auto
        // policy number.
        var safe = phone.Press("Yes").Press("Yes").Vm<RoadSideSafeLocationViewModel>();
        Assert.Equal("Your Policy #PA-1000001-01", safe.PolicyTitle);
        phone.Tap(safe.OnCallCommand);
        // This screen dials 800-555-0120, unlike the 800-555-0130 of the non-happy paths, and its
        // claims command opens claims.
        Assert.Contains("[phone] dial 800-555-0120", phone.Printed);
        phone.Tap(safe.OnClaimsCommand).Vm<ClaimsViewModel>();
    }

    [Theory]
    [InlineData("Road", "Your Roadside Policy #RS-2000001")]
    [InlineData("Rental", "Your Policy #PA-1000001-01")]
    public void HighwayLeadsToTheNonHappyPath(string product, string title)
    {
        // Sets the product of the first term's first ancillary product; No to the accident and Yes
        // to the highway question give the non-happy path.
        var phone = ToQuestions(Phone.Start(backend => backend.Policy("PA-1000001").Terms[0].AncillaryProducts[0].Product = product), "No", "Yes");
        var path = phone.Vm<RoadSideNonHappyPathViewModel>();
        // With product Road the title names the roadside policy; with Rental it shows the auto
        // policy.
        Assert.Equal(title, path.PolicyTitle);
        phone.Tap(path.OnCallCommand);
        Assert.Contains("[phone] dial 800-555-0130", phone.Printed);
        phone.Tap(path.OnOkCommand).Vm<DashboardViewModel>();
        Assert.Single(phone.Stack);
    }

    [Fact]
    public void NoLongerNeedingHelpCancelsBackToTheRoadsideStart()
    {
        // The third answer is the one to the keys question.
        var phone = ToQuestions(Phone.Start(), "No", "No", "I no longer need help");
        phone.Tap(phone.Vm<RoadSideCancelViewModel>().OnCancelCommand).Vm<RoadSideViewModel>();
        // The stack holds the dashboard and the roadside start.
        Assert.Equal(2, phone.Stack.Count);
    }

    [Theory]
    [InlineData(14.9, typeof(DriverContactInfoViewModel), "Road")]
    [InlineData(15.1, typeof(RoadSideDropPNonHappyPathViewModel), "Road")]
    [InlineData(15.1, typeof(RoadSideDropPNonHappyPathViewModel), "Rental")]
    public void DropOffMoreThan15MilesAwayTakesTheNonHappyPathThatCallsGoesBackOrReturnsToTheDashboard(double miles, Type next, string product)
    {
        var phone = Phone.Start(backend => backend.Policy("PA-1000001").Terms[0].AncillaryProducts[0].Product = product);
        var device = Backend.Current.Device;
        // A degree of latitude is about 69.09 miles, so moving the garage miles / 69.0934 degrees
        // north at the same longitude sets it that far away; 15.1 gives about 0.2185 degrees and
        // 14.9 about 0.2157, either side of the 15-mile limit.
        device.Places.Add(new() { Name = "Test Garage", Address = "1 Test Rd", Latitude = device.Latitude + miles / 69.0934, Longitude = device.Longitude });
        var drop = ToServiceScreen(phone, "Tow", out _).Tap(phone.Vm<RoadSideMapViewModel>().ConfirmLocationCommand).Vm<RoadSideDropOffViewModel>();
        Pick(phone, drop.OpenPlaceSearchPage, "Test Garage");
        // Under 15 miles the tow goes on to contact info; over it the non-happy path opens for
        // either product.
        Assert.IsType(next, phone.Tap(drop.ConfirmLocationCommand).Top.BindingContext);
        if (phone.Top.BindingContext is RoadSideDropPNonHappyPathViewModel far)
        {
            Assert.Equal(product == "Road" ? "Your Roadside Policy #RS-2000001" : "Your Policy #PA-1000001-01", far.PolicyTitle);
            phone.Tap(far.OnCallCommand);
            Assert.Contains("[phone] dial 800-555-0130", phone.Printed);
            // OK returns to the same drop-off screen; confirming again reopens the far screen,
            // whose cancel goes to the dashboard with nothing submitted.
            phone.Tap(far.OnOkCommand);
            Assert.Same(drop, phone.Vm<RoadSideDropOffViewModel>());
            phone.Tap(phone.Tap(drop.ConfirmLocationCommand).Vm<RoadSideDropPNonHappyPathViewModel>().OnCancelCommand).Vm<DashboardViewModel>();
            Assert.Empty(Backend.Current.Data.Roadside.Requests);
        }
    }

    /// <summary>
    /// Each expected string joins the first error of first name, last name and phone with "|",
    /// leaving a segment empty where that field has none.
    /// </summary>
    [Theory]
    [InlineData("", "", "", "First name is required.|Last name is required.|A phone number such as (555) 555-0100 is required.")]
    [InlineData(" ", "Driver", "(217) 555-0123", "First name is required.||")]
    [InlineData("Dana", "", "(217) 555-0123", "|Last name is required.|")]
    [InlineData("Dana", "Driver", "217-555-0123", "||A phone number such as (555) 555-0100 is required.")]
    [InlineData("Dana", "Driver", "(217) 555-01234", "||A phone number such as (555) 555-0100 is required.")]
    public void ContactInfoNeedsFirstAndLastNameAndA14CharacterPhone(string first, string last, string number, string shown)
    {
        var contact = ToContactInfo(Phone.Start(DayOne), out var phone);
        Fill(contact, first, last, number);
        phone.Tap(contact.NextCommand);
        // An invalid form keeps the same contact screen on top.
        Assert.Same(contact, phone.Vm<DriverContactInfoViewModel>());
        // FirstOrDefault gives null for a valid field and string.Join writes null as empty; a
        // blank " " counts as missing, and "217-555-0123" (12 characters) and "(217) 555-01234"
        // (15) both fail the phone rule.
        Assert.Equal(shown, string.Join("|", new[] { contact.FirstName, contact.LastName, contact.PhoneNumber }.Select(f => f.Errors.FirstOrDefault())));
    }

    [Theory]
    [InlineData("lapsed", "11/20/2026", true)]
    [InlineData("driver", "1/1/2027", false)]
    public void CancelledOrExpiredPolicyShowsTheMessage(string user, string date, bool vehicles)
    {
        var phone = Phone.Start(DayOne);
        // The second policy is marked as needing no e-signature.
        Backend.Current.Policy("PA-1000002").ESignatureStatus.Required = false;
        // The first term of the driver's auto policy is marked expired.
        Backend.Current.Policy("PA-1000001").Terms[0].Flags.IsExpired = true;
        var start = Roadside(phone.SignIn(user)).Vm<RoadSideViewModel>();
        Assert.True(start.ShowPolicyCanceledMessage);
        Assert.Equal($"Your policy was cancelled or expired on {date}. Roadside assistance is not available.", start.RoadSideCancelledMessage);
        // The lapsed user still gets a vehicle list, while the expired driver's is null.
        Assert.Equal(vehicles, start.Vehicles != null);
    }

    [Fact]
    public void PolicyWithoutRoadCoverageShowsTheNoCoverageMessageInsteadOfVehicles()
    {
        var phone = Phone.Start(DayOne);
        // Clearing the ancillary coverages removes road coverage, so a message shows in place of
        // the vehicle prompt.
        Backend.Current.Policy("PA-1000001").Coverages.Ancillary.Clear();
        Roadside(phone.SignIn()).Vm<RoadSideViewModel>();
        Assert.Contains("Your policy does not include roadside coverage.", phone.Texts);
        Assert.DoesNotContain("Select your vehicle", phone.Texts);
    }

    [Theory]
    [InlineData("Brand=Encompass", "https://roadside.brand.example/request?policy=PA-1000001")]
    [InlineData("Brand=Encompass;FeatureFlags__EnableARSUrl=false", null)]
    [InlineData("Brand=DirectAuto", null)]
    public void EncompassOffersTheRequestServicePageWhenEnableArsUrlIsOn(string settings, string page)
    {
        // Joins DayOne with the row's settings and splits on ';', so
        // "Brand=Encompass;FeatureFlags__EnableARSUrl=false" yields three settings.
        var phone = Phone.Start((DayOne + ";" + settings).Split(';'));
        var start = Roadside(phone.SignIn()).Vm<RoadSideViewModel>();
        // Request Service shows only for Encompass with EnableARSUrl not turned off, and opens the
        // policy's page in a web view.
        Assert.Equal(page != null, start.DisplayRequestService);
        if (page != null)
        {
            Assert.Equal(page, phone.Press("Request Service").Vm<ARSWebPageViewModel>().WebViewSource);
        }
    }

    /// <summary>
    /// Needs the dashboard on top; taps its roadside command and returns the same phone for
    /// chaining.
    /// </summary>
    private static Phone Roadside(Phone phone) => phone.Tap(phone.Vm<DashboardViewModel>().RoadSideCommand);

    /// <summary>Signs in, says the place is safe and answers the questions on the screen.</summary>
    private static Phone ToQuestions(Phone phone, params string[] answers)
    {
        // This Yes answers the safe-location question; the answers that follow are pressed in
        // order.
        Roadside(phone.SignIn()).Press("Yes");
        Array.ForEach(answers, answer => phone.Press(answer));
        return phone;
    }

    /// <summary>With RoadsideDay2: through the questions and the Ford to the map for the service.</summary>
    private static Phone ToServiceScreen(Phone started, string service, out Phone phone) =>
        phone = ToQuestions(started, "No", "No", "With me").Press("2020 Ford F-150").Press(service);

    /// <summary>Without RoadsideDay2: signs in and picks the Honda.</summary>
    private static DriverContactInfoViewModel ToContactInfo(Phone started, out Phone phone) =>
        (phone = Roadside(started.SignIn()).Press("2018 Honda Civic")).Vm<DriverContactInfoViewModel>();

    /// <summary>
    /// Only sets the three values; errors appear once Next is tapped.
    /// </summary>
    private static void Fill(DriverContactInfoViewModel contact, string first, string last, string number) =>
        (contact.FirstName.Value, contact.LastName.Value, contact.PhoneNumber.Value) = (first, last, number);

    /// <summary>
    /// Opens search through the given action, types the place name and taps the first result whose
    /// MainText matches exactly; First throws, failing the test, when no such place is listed.
    /// </summary>
    private static void Pick(Phone phone, Action openSearch, string place)
    {
        var search = phone.On(openSearch).Vm<LocationSearchViewModel>();
        phone.On(() => search.PickupText = place);
        phone.Tap(search.GetPlaceDetailCommand, search.Places.First(p => p.MainText == place));
    }

    /// <summary>When refused, the error popup shows over the screen that sent the request and nothing was sent.</summary>
    private static bool Refused(Phone phone, object screen, bool refused)
    {
        // Callers return on true, skipping the success checks that expect request 70001.
        if (refused)
        {
            Assert.Equal("Error Occured", phone.Popup.Title);
            Assert.Same(screen, phone.Stack[^1].BindingContext);
            Assert.Empty(Backend.Current.Data.Roadside.Requests);
        }

        return refused;
    }
}
