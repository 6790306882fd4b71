/*
 * Reinstatement page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Reinstatement;

public partial class ReinstatementView : ContentPage
{
    public ReinstatementView()
    {
        InitializeComponent();
    }
}
