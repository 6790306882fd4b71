/*
 * Checks both store locators, the one from the menu and the one from the payment flow, against a
 * device position set before sign-in. Stores list nearest first, directions and calls are printed
 * as device actions, and Done returns to the screen that opened the locator. A position with no
 * store nearby shows the empty message instead.
 */
using Stubs;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.StoreLocator;
using SyleVel.D2CPlatform.Shared.Client.Features.StoreLocator;
using static SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard.HamburgerMenuViewModel;

namespace Tests;

public class StoreLocatorTests
{
    [Theory]
    [InlineData(false, 39.524, -89.751, "Auburn Payment Kiosk,Southeast Pay Point,Downtown Payment Center,North Grand Pay Point", "Southeast Pay Point at 39.701, -89.572", "217-555-0103")]
    [InlineData(true, 39.7817, -89.6501, "Downtown Payment Center,North Grand Pay Point,Southeast Pay Point,Auburn Payment Kiosk", "Downtown Payment Center at 39.788, -89.644", "217-555-0101")]
    public void StoreLocatorsListStoresNearestFirstWithDirectionsCallsAndDone(bool fromPayment, double latitude, double longitude, string nearestFirst, string mapped, string dialled)
    {
        var phone = SignedInAt(latitude, longitude);
        // dynamic lets one body drive either view model through the same member names.
        dynamic vm = fromPayment ? PaymentLocator(phone) : Finder(phone);
        Assert.False(vm.ShowEmptyViewMessage);
        var stores = (IList<StoreModel>)vm.StoreLocations;
        // Each row's position orders the same four stores differently.
        Assert.Equal(nearestFirst, string.Join(",", stores.Select(s => s.LocationName)));

        // Finds the store whose name starts the expected map line.
        var store = stores.First(s => mapped.StartsWith(s.LocationName));
        // The call command takes the store's own phone number.
        phone.Tap(vm.GetDirectionsCommand, store).Tap(vm.CallCommand, store.Phone);
        Assert.Contains("[phone] map " + mapped, phone.Printed);
        Assert.Contains("[phone] dial " + dialled, phone.Printed);
        phone.Tap(vm.DoneCommand);
        // Done from the payment locator returns to choosing the amount; from the menu locator, to
        // the menu.
        Assert.IsType(fromPayment ? typeof(ChoosePaymentAmountViewModel) : typeof(HamburgerMenuViewModel), phone.Top.BindingContext);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoStoreNearTheDeviceShowsTheNotFoundMessage(bool fromPayment)
    {
        var phone = SignedInAt(41.8781, -87.6298);
        dynamic vm = fromPayment ? PaymentLocator(phone) : Finder(phone);
        // No store is near this position, so the list is empty and the message shows.
        Assert.Empty(vm.StoreLocations);
        Assert.True(vm.ShowEmptyViewMessage);
        Assert.Equal("No stores were found near you.", vm.EmptyViewTitle);
    }

    private static Phone SignedInAt(double latitude, double longitude)
    {
        var phone = Phone.Start();
        (Backend.Current.Device.Latitude, Backend.Current.Device.Longitude) = (latitude, longitude);
        return phone.SignIn();
    }

    private static StoreLocatorViewModel Finder(Phone phone)
    {
        // Opens the menu and picks Find a Store.
        return phone.Press("Menu").Tap(phone.Vm<HamburgerMenuViewModel>().OnMenuItemCommand, MenuPageTypes.FindAStore).Vm<StoreLocatorViewModel>();
    }

    private static PaymentStoreLocatorViewModel PaymentLocator(Phone phone)
    {
        // Pay Now opens the amount screen, whose store locator command opens the payment locator.
        phone.Tap(phone.Vm<DashboardViewModel>().PayNowCommand);
        return phone.Tap(phone.Vm<ChoosePaymentAmountViewModel>().StoreLocatorCommand).Vm<PaymentStoreLocatorViewModel>();
    }
}
