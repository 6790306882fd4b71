/*
 * Roadside cancel page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadSideCancelView : ContentPage
{
    public RoadSideCancelView()
    {
        InitializeComponent();
    }
}
