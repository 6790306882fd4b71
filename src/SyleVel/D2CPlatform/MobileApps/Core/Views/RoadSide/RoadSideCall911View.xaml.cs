/*
 * Roadside call-911 page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadSideCall911View : ContentPage
{
    public RoadSideCall911View()
    {
        InitializeComponent();
    }
}
