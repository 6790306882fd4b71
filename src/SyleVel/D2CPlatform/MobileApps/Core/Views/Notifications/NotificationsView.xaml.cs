/*
 * Notifications list page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Notifications;

public partial class NotificationsView : ContentPage
{
    public NotificationsView()
    {
        InitializeComponent();
    }
}
