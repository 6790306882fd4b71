/*
 * Notification card content view; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.ContentViews;

public partial class NotificationCardView : ContentView
{
    public NotificationCardView()
    {
        InitializeComponent();
    }
}
