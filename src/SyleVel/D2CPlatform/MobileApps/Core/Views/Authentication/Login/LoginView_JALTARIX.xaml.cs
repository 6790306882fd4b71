/*
 * LoginView_JALTARIX page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Authentication.Login;

public partial class LoginView_JALTARIX : ContentPage
{
    public LoginView_JALTARIX()
    {
        InitializeComponent();
    }
}
