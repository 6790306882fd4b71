/*
 * Code-behind whose constructor loads the view's XAML.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Controls;

public partial class RecentPaymentsListView : ContentView
{
    public RecentPaymentsListView()
    {
        InitializeComponent();
    }
}
