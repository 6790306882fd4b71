/*
 * Coverage disclaimer page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Policies.Coverages;

public partial class CoverageDisclaimerView : ContentPage
{
    public CoverageDisclaimerView()
    {
        InitializeComponent();
    }
}
