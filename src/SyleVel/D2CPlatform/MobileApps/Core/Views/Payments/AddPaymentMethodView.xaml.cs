/*
 * Add payment method page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Payments;

public partial class AddPaymentMethodView : ContentPage
{
    public AddPaymentMethodView()
    {
        InitializeComponent();
    }
}
