/*
 * Login page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Authentication.Login;

public partial class LoginView : ContentPage
{
    public LoginView()
    {
        InitializeComponent();
    }
}
