using CommunityToolkit.Mvvm.Messaging.Messages;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels
{
    /// <summary>
    /// Sent by PolicyBaseViewModel after it has reloaded the policy data ("EventUpdatePaymentData").
    /// </summary>
    public class PolicyBaseUpdated : ValueChangedMessage<string>
    {
        public PolicyBaseUpdated(string value) : base(value)
        {
        }
    }
}
