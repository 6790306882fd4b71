/*
 * Automatic payment confirmation page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Payments;

public partial class AutomaticConfirmationView : ContentPage
{
    public AutomaticConfirmationView()
    {
        InitializeComponent();
    }
}
