/*
 * Payment store locator page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Payments;

public partial class PaymentStoreLocatorView : ContentPage
{
    public PaymentStoreLocatorView()
    {
        InitializeComponent();
    }
}
