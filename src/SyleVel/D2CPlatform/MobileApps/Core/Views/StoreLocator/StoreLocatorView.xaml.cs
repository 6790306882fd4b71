/*
 * Creates this page from XAML and defines nothing else in code.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.StoreLocator;

public partial class StoreLocatorView : ContentPage
{
    public StoreLocatorView()
    {
        InitializeComponent();
    }
}
