/*
 * Loads this page's XAML layout and adds no code-behind behaviour.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Security;

public partial class SecurityView : ContentPage
{
    public SecurityView()
    {
        InitializeComponent();
    }
}
