/*
 * General app status notification page; its constructor only loads the XAML layout.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Views.Notifications;

public partial class GeneralAppStatusNotificationView : ContentPage
{
    public GeneralAppStatusNotificationView()
    {
        InitializeComponent();
    }
}
