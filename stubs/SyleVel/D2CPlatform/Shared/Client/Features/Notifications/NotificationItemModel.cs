// Stand-in for the maker's shared library (not served): a notification for the user.
using SyleVel.D2CPlatform.Models.Enums;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Notifications;

public class NotificationItemModel
{
    public NotificationTypeEnum Type { get; set; }
    public string Title { get; set; }
    public string RightTitle { get; set; }
    public string Summary { get; set; }
    public string Sentence { get; set; }
    public string Message { get; set; }
    public string Url { get; set; }
    public string CtaTitle { get; set; }
    public bool GoToDetail { get; set; } = true;
}
