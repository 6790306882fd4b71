/*
 * Loads the page from XAML; a search click calls OpenPlaceSearchPage on the RoadSideMapViewModel
 * expected in BindingContext.
 */
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadSideMapView : ContentPage
{
    public RoadSideMapView()
    {
        InitializeComponent();
    }

    private void OnSearchClicked(object sender, EventArgs e)
    {
        ((RoadSideMapViewModel)BindingContext).OpenPlaceSearchPage();
    }
}
