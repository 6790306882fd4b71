/*
 * Loads this page's layout from XAML and holds no code of its own.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadSideNonHappyPathView : ContentPage
{
    public RoadSideNonHappyPathView()
    {
        InitializeComponent();
    }
}
