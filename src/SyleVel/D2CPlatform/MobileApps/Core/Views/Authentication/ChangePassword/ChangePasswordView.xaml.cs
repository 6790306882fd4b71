/*
 * Change password page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Authentication.ChangePassword;

public partial class ChangePasswordView : ContentPage
{
    public ChangePasswordView()
    {
        InitializeComponent();
    }
}
