using CommunityToolkit.Mvvm.Messaging.Messages;

namespace SyleVel.D2CPlatform.MobileApps.Core.FxHelpers
{
    /// <summary>
    /// Sent by the navigation service: Value is a BaseViewModelMessageEnums name.
    /// </summary>
    public class BaseViewModelMessage : ValueChangedMessage<string>
    {
        public BaseViewModelMessage(string value, bool showBackButton = false, bool viewPopping = false) : base(value)
        {
            ShowBackButton = showBackButton;
            ViewPopping = viewPopping;
        }

        public bool ShowBackButton { get; }

        public bool ViewPopping { get; }
    }
}
