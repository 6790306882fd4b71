using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Stubs;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.StoreLocator;
using static SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard.HamburgerMenuViewModel;

namespace Tests;

public class StoreLocatorTests
{
    [Fact]
    public void MenuStoreFinderListsStoresNearestFirstWithDirectionsAndCalls()
    {
        var phone = SignedInAt(39.524, -89.751);
        var vm = Finder(phone);
        Assert.Equal("Find a Store", vm.Title);
        Assert.False(vm.ShowEmptyViewMessage);
        Assert.Equal(new[] { "Auburn Payment Kiosk", "Southeast Pay Point", "Downtown Payment Center", "North Grand Pay Point" },
            vm.StoreLocations.Select(s => s.LocationName));

        phone.Tap(vm.GetDirectionsCommand, vm.StoreLocations[1]).Tap(vm.CallCommand, vm.StoreLocations[1].Phone);
        Assert.Contains("[phone] map Southeast Pay Point at 39.701, -89.572", phone.Printed);
        Assert.Contains("[phone] dial 217-555-0103", phone.Printed);
        phone.Tap(vm.DoneCommand);
        Assert.IsType<HamburgerMenuViewModel>(phone.Top.BindingContext);
    }

    [Fact]
    public void PaymentStoreLocatorListsStoresAndDoneReturnsToTheAmount()
    {
        var phone = SignedInAt(39.7817, -89.6501);
        var vm = PaymentLocator(phone);
        Assert.Equal(new[] { "Downtown Payment Center", "North Grand Pay Point", "Southeast Pay Point", "Auburn Payment Kiosk" },
            vm.StoreLocations.Select(s => s.LocationName));
        phone.Tap(vm.GetDirectionsCommand, vm.StoreLocations[0]).Tap(vm.CallCommand, vm.StoreLocations[0].Phone);
        Assert.Contains("[phone] map Downtown Payment Center at 39.788, -89.644", phone.Printed);
        Assert.Contains("[phone] dial 217-555-0101", phone.Printed);
        phone.Tap(vm.DoneCommand);
        Assert.IsType<ChoosePaymentAmountViewModel>(phone.Top.BindingContext);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoStoreNearTheDeviceShowsTheNotFoundMessage(bool fromPayment)
    {
        var phone = SignedInAt(41.8781, -87.6298);
        dynamic vm = fromPayment ? PaymentLocator(phone) : Finder(phone);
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
        var menu = phone.Top.GetVisualTreeDescendants().OfType<Button>().First(b => b.Text == "Menu");
        phone.On(((IButtonController)menu).SendClicked);
        return phone.Tap(phone.Vm<HamburgerMenuViewModel>().OnMenuItemCommand, MenuPageTypes.FindAStore).Vm<StoreLocatorViewModel>();
    }

    private static PaymentStoreLocatorViewModel PaymentLocator(Phone phone)
    {
        phone.Tap(phone.Vm<DashboardViewModel>().PayNowCommand);
        return phone.Tap(phone.Vm<ChoosePaymentAmountViewModel>().StoreLocatorCommand).Vm<PaymentStoreLocatorViewModel>();
    }
}
