/*
 * User profile page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Profile;

public partial class UserProfileView : ContentPage
{
    public UserProfileView()
    {
        InitializeComponent();
    }
}
