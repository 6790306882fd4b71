/*
 * Submit payment page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Payments;

public partial class SubmitPaymentView : ContentPage
{
    public SubmitPaymentView()
    {
        InitializeComponent();
    }
}
