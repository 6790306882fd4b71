/*
 * Creates the page from its XAML with nothing added in code.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadSideSafeLocationPageView : ContentPage
{
    public RoadSideSafeLocationPageView()
    {
        InitializeComponent();
    }
}
