/*
 * Location search page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class LocationSearchView : ContentPage
{
    public LocationSearchView()
    {
        InitializeComponent();
    }
}
