/*
 * Provides the shared base for the app's view models, combining CommunityToolkit and ReactiveUI
 * change notification with injected navigation, popup, connectivity and device services. The
 * constructor stores those services, resolves the state manager, sizes the default header,
 * subscribes to back-button and pop messages, builds the browser and phone commands, and sets the
 * version label. Views call ViewIsAppearing and ViewIsDisappearing to start and stop session and
 * connectivity tracking. Derived view models use ApiInvoker to skip calls when offline,
 * ConvertCoverage to filter coverages by brand, and GetESignStatusAsync to read an e-signature
 * status cached per policy in session state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Devices;
using SyleVel.D2CPlatform.MobileApps.Core.FxHelpers;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Microsoft.Extensions.DependencyInjection;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using SyleVel.D2CPlatform.MobileApps.Core.Models;
using SyleVel.D2CPlatform.Shared.Client.Features.ESignature.Status;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Authentication.Login;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Claims;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Notifications;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.CancelledPolicy;
using SyleVel.D2CPlatform.MobileApps.Core.Views.Authentication.Login;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels
{
    public partial class BaseViewModel : ObservableObject, IReactiveObject, IEnableLogger, IActivatableViewModel
    {
        /// <summary>
        /// Filled lazily by GetESignStatusAsync the first time a status has to be fetched rather
        /// than read from the cache.
        /// </summary>
        private IESignatureStatusService _eSignStatusService;
        public readonly StateManagerContainer _stateManagerContainer;
        public readonly ILoggingService LoggingService;
        public readonly INavigationService _navigationService;
        public readonly IPopUpHelper _popupHelper;
        public readonly IConnectivityChecks _connectivityChecks;
        public readonly IEssentialsWrapper _essentials;
        private readonly IMessagingCenterWrapper _messagingCenter;

        /// <summary>
        /// Backing field for AppVersionNumber; it stays empty when the app version string cannot be
        /// parsed.
        /// </summary>
        private string appVersionNumber = string.Empty;
        [ObservableProperty] private CommunityToolkit.Maui.Converters.LayoutState pageState;
        [Reactive] public double HeaderHeightPercent { get; set; }
        [Reactive] public string Title { get; set; }

        [Reactive]
        public bool HasNetworkConnection
        {
            get => _connectivityChecks.HasNetworkConnection;
        }

        [Reactive] public string AlertMessage { get; set; }
        [Reactive] public bool ShowAlertMessage { get; set; }
        [Reactive] public bool IsSuccessAlertMessage { get; set; }
        [Reactive] public bool UseGenericHeader { get; set; }
        [Reactive] public bool IsBackButtonVisible { get; set; }
        [Reactive] public bool ViewModelPopping { get; set; }
        [Reactive] public float DefaultHeaderHeight { get; set; }
        [Reactive] public IAppSettings AppSettings => App.Settings;

        [Reactive]
        public string AppVersionNumber
        {
            get => appVersionNumber;
            set
            {
                // Ordinal equality means assigning the same text raises no change notification.
                if (string.Equals(appVersionNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                appVersionNumber = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(AppVersionNumber)));
            }
        }

        public ViewModelActivator Activator { get; } = new();

        /// <summary>
        /// These hide the ObservableObject events of the same names; the ReactiveUI raise path
        /// below invokes these events.
        /// </summary>
        public new event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        public new event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Goes through the ReactiveUI extension, which ends up calling the args overload above on
        /// this object.
        /// </summary>
        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) => IReactiveObjectExtensions.RaisePropertyChanged(this, propertyName);

        public void RaisePropertyChanging(System.ComponentModel.PropertyChangingEventArgs args)
        {
            PropertyChanging?.Invoke(this, args);
        }

        protected List<Func<Task>> StartupActions = new();
        /// <summary>
        /// Per-instance cache of resolved services, keyed by the type's full name.
        /// </summary>
        private readonly Dictionary<string, object> _services = new();

        /// <summary>
        /// Concrete view model types whose header never shows a back arrow, whatever the
        /// ShowBackButton message asks for.
        /// </summary>
        private List<Type> viewmodelsWithoutBackArrow = new()
        {
            typeof(DashboardViewModel),
            typeof(PolicyDetailsViewModel),
            typeof(ClaimsViewModel),
            typeof(LoginViewModel),
            typeof(AutomaticPaymentsViewModel),
            typeof(PaymentsViewModel),
            typeof(HamburgerMenuViewModel),
            typeof(PolicyCancelledViewModel),
            typeof(AutomaticConfirmationViewModel),
            typeof(PaymentSubmissionConfirmationViewModel),
            typeof(GeneralAppStatusNotificationViewModel)
        };

        /// <summary>
        /// One permit, so concurrent GetESignStatusAsync calls on the same view model run one at a
        /// time.
        /// </summary>
        private SemaphoreSlim GetESignStatusAsyncSemaphore = new(1, 1);

        /// <summary>
        /// Resolves a service from the app container once per view model and reuses it; an
        /// unregistered type resolves to null and that null is cached too.
        /// </summary>
        protected T Service<T>() where T : class
        {
            var type = typeof(T).ToString();
            if (!_services.ContainsKey(type))
            {
                var service = App.Services.GetService<T>();
                _services.Add(type, service);
            }

            return (T)_services[type];
        }

        public BaseViewModel(
            ILoggingService l, IEssentialsWrapper essentials,IPopUpHelper p, 
            INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c)
        {
            LoggingService = l;
            _essentials = essentials;
            _navigationService = n;
            _popupHelper = p;
            _connectivityChecks = c;
            _messagingCenter = m;
            // Works here because field initializers, including _services, run before the
            // constructor body.
            _stateManagerContainer = Service<StateManagerContainer>();
            // Wires ReactiveUI change notification before the reactive properties below are first
            // assigned.
            this.SubscribePropertyChangedEvents();

            // Header height is a fraction of screen height: for a screen height of 800, iOS gets
            // 88 and other platforms get 112.
            DefaultHeaderHeight = DeviceInfo.Platform == DevicePlatform.iOS ? (float)(.11 * _essentials.ScreenHeight) : (float)(.14 * _essentials.ScreenHeight);

            // WeakReferenceMessenger throws if the same recipient registers twice for one message
            // type, so registration is guarded.
            if (!WeakReferenceMessenger.Default.IsRegistered<BaseViewModelMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<BaseViewModelMessage>(this, (recipient, message) =>
                {
                    // The message carries the enum member's name as text, so the comparison uses
                    // ToString of the enum.
                    if (message.Value == BaseViewModelMessageEnums.ShowBackButton.ToString())
                    {
                        // GetType returns the runtime subclass, so the exclusion list is checked
                        // against the concrete view model.
                        if (viewmodelsWithoutBackArrow.Contains(GetType()))
                        {
                            IsBackButtonVisible = false;
                        }
                        else
                        {
                            IsBackButtonVisible = message.ShowBackButton;
                        }
                    }
                    else if (message.Value == BaseViewModelMessageEnums.ViewModelPopped.ToString())
                    {
                        ViewModelPopping = message.ViewPopping;
                    }
                });
            }

            // The Uri is built each time the command runs, so it always uses the current settings
            // value.
            TermsAndConditionsCommand = ReactiveCommand.CreateFromTask(() =>
                _essentials.OpenBrowser(new Uri(AppSettings.TermsAndConditionsUrl)));

            CaliforniaPolicyCommand = ReactiveCommand.CreateFromTask(() =>
                _essentials.OpenBrowser(new Uri(AppSettings.CaliforniaPolicyUrl)));
            PrivacySecurityCommand = ReactiveCommand.CreateFromTask(() =>
                _essentials.OpenBrowser(new Uri(AppSettings.PrivacyAndSecurityUrl)));
            CallCommand = ReactiveCommand.Create<string>(phoneNumber => { _essentials.PlacePhoneCall(phoneNumber); });
            // Runs last, after the notification wiring above is in place.
            GetAppVersionNumber();
        }

        /// <summary>
        /// Retrieves the app version number from the Maui appInfo
        /// parses the string to a version to model
        /// This is to append to the end of the version in text to remove the need for the xaml styling to constantly keep resetting LineBreakMode to Wordwrap
        /// </summary>
        private void GetAppVersionNumber()
        {
            if (Version.TryParse(AppInfo.VersionString, out var version))
            {
                // For a version string of 1.2.3 this yields "v1.2.3", and the next line makes it
                // "v1.2.3 ", raising two change notifications.
                AppVersionNumber = $"v{version}";
                AppVersionNumber += " ";
            }
        }

        /// <summary>
        /// No-op default for view models that need no navigation data.
        /// </summary>
        public virtual async Task Init(NavModel initData)
        {
        }

        public virtual void ViewIsAppearing(object sender, EventArgs e)
        {
            var currentPage = _navigationService.CurrentPage;
            // Session timeout is off when there is no current page or the current page is one of
            // the login views.
            var disableTimeout = currentPage == null || currentPage is LoginView || currentPage is LoginView_JALTARIX;

            if (!App.SessionMgr.IsSessionTracking() && !disableTimeout)
            {
                // Starts tracking only once, and never from a login screen; the returned task is
                // not awaited here.
                App.SessionMgr.StartTrackSessionAsync();
            }

            // The timeout flag is passed on so connectivity listening matches the session
            // decision.
            _connectivityChecks.StartListening(disableTimeout);
        }

        public virtual void ViewIsDisappearing(object sender, EventArgs e)
        {
            _connectivityChecks.StopListening();
        }

        public virtual void HidePopup()
        {
            // Writes the runtime type name to the console before delegating to the popup helper.
            Console.WriteLine($"{this.GetType()} Hiding Popup");
            _popupHelper.HidePopup();
        }

        public async Task<T> ApiInvoker<T>(Task<T> function)
            where T : GenericResponse
        {
            // When offline the given task is not awaited and the caller receives default, which is
            // null for a reference type, so callers must check for it.
            if (_connectivityChecks.HasNetworkConnection)
            {
                return await function;
            }

            return default!;
        }


        public ReactiveCommand<Unit, Unit> TermsAndConditionsCommand { get; set; }
        public ReactiveCommand<Unit, Unit> CaliforniaPolicyCommand { get; set; }
        public ReactiveCommand<Unit, Unit> PrivacySecurityCommand { get; set; }
        public ReactiveCommand<string, Unit> CallCommand { get; set; }

        public List<CoverageExtendedModel> ConvertCoverage(List<CoverageModel> list, IPolicy policy)
        {
            List<CoverageExtendedModel> coverages = new List<CoverageExtendedModel>();
            // A null input gives an empty list rather than null.
            if (list is null)
            {
                return coverages;
            }

            foreach (var item in list)
            {
                // A coverage with no name gives a null code, matches none of the filters below and
                // is always kept.
                var code = item.Name?.ToUpper();

                //dont show these coverages for ncpi,noncpi home policy details
                if ((App.IsBrandJALTARIX360 || App.IsBrandEncompass) && (code == "COVB" || code == "COVC" || code == "COVD" || code == "FAIRRENTALVALUE" || code == "BLDGPROPPROT") && item.Limit == "0")
                {
                    continue;
                }

                //dont show UMB coverages for ncpi ssp
                if ((App.IsBrandEncompass && policy is not null && policy.SubProduct.ToUpper().Contains("SSE") || App.IsBrandJALTARIX360)
                    && (code == "EXCESSUMBI" || code == "EXCESSUIMBI" || code == "UMBADDLPROP" || code == "UMBPERSINJURY" || code == "EXCESSUMUIMBI" || code == "UMBLIAB" || code == "UMBRENTPROPLIAB"))
                {
                    continue;
                }

                //dont show home one protect coverages for ncpi non cpi home policies
                if ((App.IsBrandJALTARIX360 && (code == "ONEPROTPREMIER" || code == "ONEPROTPREFERRED" || code == "ONEPROTELITE" || code == "ONEPROTSIGNATURE" || code == "EXCESSUM" || code == "EXCESSUIM")))
                {
                    continue;
                }

                // Policy may be null here; it is passed unchanged to each extended model.
                coverages.Add(new CoverageExtendedModel(item, policy));
            }

            return coverages; 
        }

        /// <summary>
        /// Returns the e-signature status for the policy, taken from the session state when it is cached there,
        /// otherwise loaded from the e-signature status service and cached on success.
        /// </summary>
        /// <returns>ESignStatus</returns>
        public async Task<ValueResponse<ESignatureStatusModel>> GetESignStatusAsync(int policyId)
        {
            // Waiting before the cache read means a second caller for the same policy sees the
            // status the first caller cached.
            await GetESignStatusAsyncSemaphore.WaitAsync();
            try
            {
                // The cache key carries the policyId, so each policy keeps its own cached status.
                var esignModelResponse = await _stateManagerContainer.Session.GetAsync<ValueResponse<ESignatureStatusModel>>("EsignStatusData" + policyId);
                if (esignModelResponse is not null)
                {
                    return esignModelResponse;
                }

                _eSignStatusService = Service<IESignatureStatusService>();
                var responseVal = await _eSignStatusService.GetStatusAsync(policyId, App.Settings.AppURIForEsign, "");

                // Only successful responses are cached, so a failed lookup is retried on the next
                // call.
                if (responseVal?.Successful is true)
                {
                    await _stateManagerContainer.Session.SetAsync("EsignStatusData" + policyId, responseVal);
                    return responseVal;
                }

                // Uses the first returned message, or a fixed fallback text when the response is
                // null or has no messages.
                var errorMessage = responseVal?.Messages != null && responseVal.Messages.Count > 0 ? responseVal.Messages[0] : "No message was returned from the Shared Client.";

                return ESignStatusFailure(errorMessage);
            }
            catch(Exception ex)
            {
                // Exceptions become a failure response instead of propagating to the caller.
                return ESignStatusFailure(ex.Message, ex);
            }
            finally
            {
                // Released in finally so a failure or an early return cannot leave later callers
                // waiting forever.
                GetESignStatusAsyncSemaphore.Release();
            }
        }

        /// <summary>
        /// Logs a wrapping exception that keeps any original exception as its inner exception, then
        /// returns an unsuccessful response whose only message is errMsg.
        /// </summary>
        private ValueResponse<ESignatureStatusModel> ESignStatusFailure(string errMsg, Exception ex = null)
        {
            var logMsg = $"Failed to load e-signature status in BaseViewModel. The error message was: {errMsg}";
            if (ex is null)
            {
                ex = new Exception(logMsg);
            }
            else
            {
                ex = new Exception(logMsg, ex);
            }

            LoggingService.LogException(ex);
            return new ValueResponse<ESignatureStatusModel>()
            {
                Successful = false,
                Value = null,
                Messages = new List<string> { errMsg }
            };
        }
    }
}
