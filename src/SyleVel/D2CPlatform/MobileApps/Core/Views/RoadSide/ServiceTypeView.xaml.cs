/*
 * Creates the page from its XAML; nothing else runs in code here.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class ServiceTypeView : ContentPage
{
    public ServiceTypeView()
    {
        InitializeComponent();
    }
}
