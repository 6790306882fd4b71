/*
 * Builds this page from its XAML markup and adds no behaviour in code.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadSideDropPNonHappyPathView : ContentPage
{
    public RoadSideDropPNonHappyPathView()
    {
        InitializeComponent();
    }
}
