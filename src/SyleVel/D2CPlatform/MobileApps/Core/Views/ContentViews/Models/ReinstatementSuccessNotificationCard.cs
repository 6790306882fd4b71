namespace SyleVel.D2CPlatform.MobileApps.Core.Views.ContentViews.Models;

/// <summary>
/// Shown on the dashboard for a while after a reinstatement payment went through.
/// </summary>
public class ReinstatementSuccessNotificationCard : NotificationCardModel
{
    public ReinstatementSuccessNotificationCard()
    {
        CardType = NotificationType.ReinstatementSuccess;
        Title = "Payment received";
        Description = "Thank you. Your payment was received and your policy is being reinstated.";
        HideButton = true;
    }
}
