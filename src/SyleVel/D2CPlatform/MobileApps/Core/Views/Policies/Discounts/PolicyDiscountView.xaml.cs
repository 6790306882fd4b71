/*
 * Policy discounts page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Policies.Discounts;

public partial class PolicyDiscountView : ContentPage
{
    public PolicyDiscountView()
    {
        InitializeComponent();
    }
}
