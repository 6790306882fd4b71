/*
 * Turns view model types into pages and drives the NavigationPage of the app's first window.
 * CreatePage resolves both the page and the view model from the service provider, binds them, and
 * wires the Appearing and Disappearing events. Public navigation runs on the main thread. Before
 * pushing a new page, it uses PopBackTo to return to an existing page of the same view model.
 * After a push, a ShowBackButton message reports whether there is a page to go back to. Pops send
 * ViewModelPopped before and after the page leaves.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.MobileApps.Core.FxHelpers;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Authentication.Login;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// View-model-first navigation on the window's NavigationPage. A view model's page is found by
    /// convention: ViewModels.X.YViewModel -> Views.X.YView.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private readonly IServiceProvider _services;

        public NavigationService(IServiceProvider services)
        {
            _services = services;
        }

        /// <summary>
        /// Null when there is no application or window, or when the window's page is not a
        /// NavigationPage.
        /// </summary>
        private static NavigationPage NavPage => Application.Current?.Windows.FirstOrDefault()?.Page as NavigationPage;

        /// <summary>
        /// Has no null guard, unlike CurrentPage, so every navigation call needs a NavigationPage
        /// root.
        /// </summary>
        private static INavigation Navigation => NavPage.Navigation;

        public Page CurrentPage => NavPage?.CurrentPage;

        /// <summary>
        /// The first page of the window: built like a pushed one, its Init started without waiting.
        /// </summary>
        public Page CreateRootPage<T>() where T : BaseViewModel
        {
            var page = CreatePage(typeof(T), out var viewModel);
            // The page is returned before Init finishes, and any exception from Init is not
            // observed here.
            _ = viewModel.Init(new NavModel());
            return page;
        }

        public Task PushViewModel<T>(bool animated = true, bool setAsRoot = false, bool needsNavigationPage = false) where T : BaseViewModel
            => PushViewModel<T>(new NavModel(), animated, setAsRoot, needsNavigationPage);

        public Task PushViewModel<T>(object data, bool animated = true, bool setAsRoot = false, bool needsNavigationPage = false) where T : BaseViewModel
            => MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var page = CreatePage(typeof(T), out var viewModel);
                // A NavModel is passed through as it is. Anything else, including null, becomes
                // the Data of a new NavModel, so a policy object arrives as NavModel { Data =
                // policy }.
                await viewModel.Init(data as NavModel ?? new NavModel { Data = data });
                // Init is awaited first, so the page appears only after its view model has been
                // initialised.
                await Navigation.PushAsync(page, animated);
                if (setAsRoot)
                {
                    // After the push, every other page is removed, leaving the new page as the
                    // only one. ToList copies the stack because RemovePage changes it.
                    foreach (var below in Navigation.NavigationStack.Where(p => p != page).ToList())
                    {
                        Navigation.RemovePage(below);
                    }
                }

                // A stack of one page sends false, which hides the back button.
                WeakReferenceMessenger.Default.Send(new BaseViewModelMessage(nameof(BaseViewModelMessageEnums.ShowBackButton), showBackButton: Navigation.NavigationStack.Count > 1));
            });

        public Task PopViewModel(bool animated = true, bool modal = false)
            => MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // A modal pop always happens when modal is set. A normal pop never removes the
                // last page.
                if (modal)
                {
                    await Navigation.PopModalAsync(animated);
                }
                else if (Navigation.NavigationStack.Count > 1)
                {
                    await PopTop(animated);
                }
            });

        public Task NavigateToDashboard()
            => MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Returns to an existing dashboard if there is one. Otherwise the dashboard is
                // pushed as the only page.
                if (!await PopBackTo(typeof(DashboardViewModel), true))
                {
                    await PushViewModel<DashboardViewModel>(setAsRoot: true);
                }
            });

        /// <summary>
        /// When T is not in the stack (the roadside questions open the cancel screen before the
        /// vehicles screen), the flow starts again at T above the dashboard.
        /// </summary>
        public Task PopPagesBackToViewModelFromWithinTab<T>() where T : BaseViewModel
            => MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (!await PopBackTo(typeof(T), true))
                {
                    // Returns to the dashboard without animation. If there is no dashboard, this
                    // does nothing and T is pushed on top of the current stack.
                    await PopBackTo(typeof(DashboardViewModel), false);
                    await PushViewModel<T>();
                }
            });

        public Task NavigateToLoginVM(bool clearStack, bool animated)
            => MainThread.InvokeOnMainThreadAsync(async () =>
            {
                if (!await PopBackTo(typeof(LoginViewModel), animated))
                {
                    // clearStack only matters when a new login page has to be pushed.
                    await PushViewModel<LoginViewModel>(animated, setAsRoot: clearStack);
                }
            });

        private Page CreatePage(Type viewModelType, out BaseViewModel viewModel)
        {
            // "X.ViewModels.Dashboard.DashboardViewModel" becomes
            // "X.Views.Dashboard.DashboardViewModel", and dropping the final five characters gives
            // "X.Views.Dashboard.DashboardView". This relies on the name ending in "Model".
            var pageName = viewModelType.FullName.Replace(".ViewModels.", ".Views.")[..^"Model".Length];
            if (viewModelType == typeof(LoginViewModel) && (App.IsBrandJALTARIX || App.IsBrandJALTARIX360))
            {
                // The JALTARIX brands use a separate login page type with this suffix.
                pageName += "_JALTARIX";
            }

            // The page type is looked up in the view model's assembly, and a missing type throws
            // TypeLoadException. Both the page and the view model must be registered with the
            // service provider.
            var page = (Page)_services.GetRequiredService(viewModelType.Assembly.GetType(pageName, true));
            viewModel = (BaseViewModel)_services.GetRequiredService(viewModelType);
            page.BindingContext = viewModel;
            // Each call creates a new page, so these handlers are attached once per page.
            page.Appearing += viewModel.ViewIsAppearing;
            page.Disappearing += viewModel.ViewIsDisappearing;
            return page;
        }

        /// <summary>
        /// Drops the pages above the last page of that view model; false when it is not in the stack.
        /// </summary>
        private async Task<bool> PopBackTo(Type viewModelType, bool animated)
        {
            var pages = Navigation.NavigationStack.ToList();
            // The last match wins, so the instance nearest the top is kept when a view model
            // appears twice. The BindingContext type must match exactly.
            var index = pages.FindLastIndex(p => p.BindingContext?.GetType() == viewModelType);
            if (index < 0)
            {
                return false;
            }

            // For the stack [Dash, A, B, C] with Dash as the target, A and B are removed silently
            // and C is then popped, leaving Dash on top. If the target is already on top, nothing
            // is removed or popped.
            foreach (var page in pages.Skip(index + 1).SkipLast(1))
            {
                Navigation.RemovePage(page);
            }

            if (index < pages.Count - 1)
            {
                await PopTop(animated);
            }

            return true;
        }

        /// <summary>
        /// ViewModelPopping is true only while the top page leaves, so its Disappearing can tell a
        /// pop from a push.
        /// </summary>
        private static async Task PopTop(bool animated)
        {
            WeakReferenceMessenger.Default.Send(new BaseViewModelMessage(nameof(BaseViewModelMessageEnums.ViewModelPopped), viewPopping: true));
            await Navigation.PopAsync(animated);
            WeakReferenceMessenger.Default.Send(new BaseViewModelMessage(nameof(BaseViewModelMessageEnums.ViewModelPopped), viewPopping: false));
        }
    }
}
