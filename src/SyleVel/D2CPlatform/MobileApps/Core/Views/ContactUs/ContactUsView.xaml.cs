/*
 * Contact us page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.ContactUs;

public partial class ContactUsView : ContentPage
{
    public ContactUsView()
    {
        InitializeComponent();
    }
}
