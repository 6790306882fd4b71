/*
 * Choose payment amount page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Payments;

public partial class ChoosePaymentAmountView : ContentPage
{
    public ChoosePaymentAmountView()
    {
        InitializeComponent();
    }
}
