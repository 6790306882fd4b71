/*
 * Pushes and pops a modal PopUpView on the first window's page, on the main thread and with
 * animation off.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Views.PopUp;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Shows a PopUpConfigModel as a modal PopUpView; its buttons run the config's actions.
    /// </summary>
    public class PopUpHelper : IPopUpHelper
    {
        /// <summary>
        /// Read on each use, so it follows whatever page the first window holds at that moment.
        /// </summary>
        private static INavigation Navigation => Application.Current.Windows[0].Page.Navigation;

        public Task ShowPopup(PopUpConfigModel config)
            => MainThread.InvokeOnMainThreadAsync(() => Navigation.PushModalAsync(new PopUpView { BindingContext = config }, false));

        public void HidePopup()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Pops only when the top modal is a PopUpView, so any other modal page on top is
                // left alone.
                if (Navigation.ModalStack.LastOrDefault() is PopUpView)
                {
                    // Not awaited, so HidePopup returns before the pop finishes.
                    _ = Navigation.PopModalAsync(false);
                }
            });
        }
    }
}
