namespace SyleVel.D2CPlatform.MobileApps.Core.Views.ContentViews.Models;

/// <summary>
/// Style of a notification card's button.
/// </summary>
public enum ButtonType
{
    Primary,
    Secondary
}
