/*
 * Payments page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Payments;

public partial class PaymentsView : ContentPage
{
    public PaymentsView()
    {
        InitializeComponent();
    }
}
