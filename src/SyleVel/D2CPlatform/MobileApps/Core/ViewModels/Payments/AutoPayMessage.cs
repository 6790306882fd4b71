using CommunityToolkit.Mvvm.Messaging.Messages;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments
{
    /// <summary>
    /// Autopay changes, e.g. "RemoveAutoPayCompleted" once an enrollment has been removed.
    /// </summary>
    public class AutoPayMessage : ValueChangedMessage<string>
    {
        public AutoPayMessage(string value) : base(value)
        {
        }
    }
}
