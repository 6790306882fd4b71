/*
 * Privacy and legal page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.PrivacyLegal;

public partial class PrivacyLegalView : ContentPage
{
    public PrivacyLegalView()
    {
        InitializeComponent();
    }
}
