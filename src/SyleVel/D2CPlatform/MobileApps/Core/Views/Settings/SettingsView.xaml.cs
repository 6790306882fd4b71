/*
 * Builds the page from its XAML markup with no further code.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Settings;

public partial class SettingsView : ContentPage
{
    public SettingsView()
    {
        InitializeComponent();
    }
}
