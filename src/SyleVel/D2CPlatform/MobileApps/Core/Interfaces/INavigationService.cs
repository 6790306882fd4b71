/*
 * Navigation between screens named by view model type: push one (with data, as root or inside a
 * navigation page), pop, go to the dashboard or login, or pop back within a tab to a given view
 * model.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels;

namespace SyleVel.D2CPlatform.MobileApps.Core.Interfaces
{
    public interface INavigationService
    {
        Page CurrentPage { get; }

        Task PushViewModel<T>(bool animated = true, bool setAsRoot = false, bool needsNavigationPage = false) where T : BaseViewModel;

        /// <summary>
        /// A NavModel is passed on as it is; any other data arrives as NavModel.Data.
        /// </summary>
        Task PushViewModel<T>(object data, bool animated = true, bool setAsRoot = false, bool needsNavigationPage = false) where T : BaseViewModel;

        Task PopViewModel(bool animated = true, bool modal = false);

        Task NavigateToDashboard();

        Task PopPagesBackToViewModelFromWithinTab<T>() where T : BaseViewModel;

        Task NavigateToLoginVM(bool clearStack, bool animated);
    }
}
