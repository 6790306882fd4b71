/*
 * Shows a popup built from a PopUpConfigModel and hides the one showing.
 */
using System.Threading.Tasks;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.Interfaces
{
    public interface IPopUpHelper
    {
        Task ShowPopup(PopUpConfigModel config);

        void HidePopup();
    }
}
