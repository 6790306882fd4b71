/*
 * Claims page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Claims;

public partial class ClaimsView : ContentPage
{
    public ClaimsView()
    {
        InitializeComponent();
    }
}
