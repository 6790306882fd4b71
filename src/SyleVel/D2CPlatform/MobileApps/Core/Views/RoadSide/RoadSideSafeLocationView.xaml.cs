/*
 * Builds the page's controls from XAML; the code-behind does nothing more.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadSideSafeLocationView : ContentPage
{
    public RoadSideSafeLocationView()
    {
        InitializeComponent();
    }
}
