/*
 * Builds the page from XAML and hands a search click to OpenPlaceSearchPage of the
 * RoadSideDropOffViewModel set as BindingContext.
 */
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadSideDropOffView : ContentPage
{
    public RoadSideDropOffView()
    {
        InitializeComponent();
    }

    private void OnSearchClicked(object sender, EventArgs e)
    {
        ((RoadSideDropOffViewModel)BindingContext).OpenPlaceSearchPage();
    }
}
