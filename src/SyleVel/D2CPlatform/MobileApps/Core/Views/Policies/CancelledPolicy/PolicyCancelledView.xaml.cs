/*
 * Policy cancelled page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Policies.CancelledPolicy;

public partial class PolicyCancelledView : ContentPage
{
    public PolicyCancelledView()
    {
        InitializeComponent();
    }
}
