/*
 * Builds the page from its XAML and passes a search click to OpenPlaceSearchPage on the
 * BindingContext, which must be a RoadSideConfirmDropViewModel.
 */
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

namespace SyleVel.D2CPlatform.MobileApps.Core.Views.RoadSide;

public partial class RoadSideConfirmDropView : ContentPage
{
    public RoadSideConfirmDropView()
    {
        InitializeComponent();
    }

    private void OnSearchClicked(object sender, EventArgs e)
    {
        ((RoadSideConfirmDropViewModel)BindingContext).OpenPlaceSearchPage();
    }
}
