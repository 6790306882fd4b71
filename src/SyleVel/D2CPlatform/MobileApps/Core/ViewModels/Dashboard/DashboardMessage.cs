/*
 * String message carrying a dashboard event name, sent through the CommunityToolkit messenger.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard
{
    /// <summary>
    /// Dashboard events, e.g. "DashboardDisplayed".
    /// </summary>
    public class DashboardMessage : ValueChangedMessage<string>
    {
        public DashboardMessage(string value) : base(value)
        {
        }
    }
}
