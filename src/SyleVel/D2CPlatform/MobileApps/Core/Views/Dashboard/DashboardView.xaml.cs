/*
 * Dashboard page that loads its XAML layout and opens the hamburger menu screen when the menu is
 * tapped.
 */
using Microsoft.Extensions.DependencyInjection;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;

namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Dashboard;

public partial class DashboardView : ContentPage
{
    public DashboardView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Event handlers return void, so the handler is async void and awaits the push inside.
    /// </summary>
    private async void OnMenuClicked(object sender, EventArgs e)
    {
        await SyleVel.D2CPlatform.Maui.App.Services.GetService<INavigationService>().PushViewModel<HamburgerMenuViewModel>();
    }
}
