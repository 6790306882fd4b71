/*
 * Choose payment method page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Payments;

public partial class ChoosePaymentMethodView : ContentPage
{
    public ChoosePaymentMethodView()
    {
        InitializeComponent();
    }
}
