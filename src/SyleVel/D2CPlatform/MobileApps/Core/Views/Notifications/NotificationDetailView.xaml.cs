/*
 * Notification detail page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Notifications;

public partial class NotificationDetailView : ContentPage
{
    public NotificationDetailView()
    {
        InitializeComponent();
    }
}
