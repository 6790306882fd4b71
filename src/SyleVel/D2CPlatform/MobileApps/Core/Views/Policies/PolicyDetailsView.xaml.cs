/*
 * Policy details page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Policies;

public partial class PolicyDetailsView : ContentPage
{
    public PolicyDetailsView()
    {
        InitializeComponent();
    }
}
