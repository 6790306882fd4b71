using CommunityToolkit.Mvvm.Messaging.Messages;

namespace SyleVel.D2CPlatform.Maui.Services
{
    /// <summary>
    /// Asks the shell to restyle the tab bar after a theme change.
    /// </summary>
    public class UpdateTabBarMessage : ValueChangedMessage<string>
    {
        public UpdateTabBarMessage(string value) : base(value)
        {
        }
    }
}
