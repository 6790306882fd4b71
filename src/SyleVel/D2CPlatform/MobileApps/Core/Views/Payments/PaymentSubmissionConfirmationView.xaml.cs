/*
 * Payment submission confirmation page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Payments;

public partial class PaymentSubmissionConfirmationView : ContentPage
{
    public PaymentSubmissionConfirmationView()
    {
        InitializeComponent();
    }
}
