namespace SyleVel.D2CPlatform.MobileApps.Core.Views.ContentViews.Models;

/// <summary>
/// Kind of dashboard notification card.
/// </summary>
public enum NotificationType
{
    PaymentDue,
    ReinstatementSuccess
}
