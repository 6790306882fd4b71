/*
 * Additional products detail page; its constructor only loads the XAML layout file.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Policies.AdditionalProducts;

public partial class AdditionalProductsDetailView : ContentPage
{
    public AdditionalProductsDetailView()
    {
        InitializeComponent();
    }
}
