/*
 * Hamburger menu page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Dashboard;

public partial class HamburgerMenuView : ContentPage
{
    public HamburgerMenuView()
    {
        InitializeComponent();
    }
}
