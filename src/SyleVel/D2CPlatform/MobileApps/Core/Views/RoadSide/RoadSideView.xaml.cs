/*
 * Creates this page from its XAML markup, adding no logic in code.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadSideView : ContentPage
{
    public RoadSideView()
    {
        InitializeComponent();
    }
}
