/*
 * Contact claims page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Claims;

public partial class ContactClaimsView : ContentPage
{
    public ContactClaimsView()
    {
        InitializeComponent();
    }
}
