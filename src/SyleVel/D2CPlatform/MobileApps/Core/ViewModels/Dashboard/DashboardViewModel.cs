/*
 * Drives the signed-in home screen for one policy: it decides which action buttons, agent details,
 * notification cards and payment prompts show, and routes taps to other pages, the payment flow,
 * the phone dialer or the system browser. Init computes brand, product and channel based
 * visibility once per navigation, and ViewIsAppearing then loads policies, payment history,
 * scheduled installments and the ID card before running the e-sign and deep-link checks. Reactive
 * subscriptions created in the constructor recompute pay-now, outstanding-balance,
 * automatic-payment and big red button state whenever the inherited reinstatement, e-signature or
 * billing details change. A timer, while it runs, holds back other notification cards after a
 * successful reinstatement payment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Options;
using Microsoft.Maui.ApplicationModel;
using SyleVel.D2CPlatform.MobileApps.Core.Controls.ViewModels;
using SyleVel.D2CPlatform.MobileApps.Core.Factories;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Options;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments.PaymentService;
using AppResources = SyleVel.D2CPlatform.MobileApps.Core.Resources.AppResources;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.MobileApps.Core.Views.ContentViews.Models;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Claims;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Models.Enums;
using SyleVel.D2CPlatform.Shared.Client.Features.Bridge;
using SyleVel.D2CPlatform.Shared.Client.Features.ESignature.Status;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.History;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Schedule;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Models.BusinessEntity.Policy.Response;
using Newtonsoft.Json;
using Plugin.Fingerprint.Abstractions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard
{
    /// <summary>
    /// Home-screen view model whose visibility flags are plain bindable properties written from
    /// Init, LoadPageData, RefreshPaymentCard, the subscriptions in CreateReactiveTriggers and the
    /// command handlers, so to change when a section shows, look in those methods rather than in
    /// the property setters.
    /// </summary>
    public class DashboardViewModel : PolicyBaseViewModel
    {
        private readonly IPaymentFlowService _paymentFlowService;
        private readonly IFeatureChecker _featureManager;
        private readonly IBridgeService _bridgeService;
        private readonly EndpointOptions _endpoints;
        /// <summary>
        /// Kept from the constructor argument rather than resolved through Service&lt;T&gt;(); it
        /// decides whether the ID card button shows, whether a download starts in LoadPageData and
        /// what a tap on the button does.
        /// </summary>
        private IDCardService _idCardSvc;
        private readonly ClientInfo _clientInfo;
        private readonly IMobileAirshipService _mobileAirshipService;
        private readonly IPopUpHelper _popUpHelper;
        /// <summary>
        /// Filled once by Init from GetEsignURL; it stays empty unless a signature is required, and
        /// CheckESignStatus returns straight away while it is empty.
        /// </summary>
        private string _esignURL = string.Empty;
        private bool _isLoadingInstallments;
        private bool _isPaymentScheduleAvailable;
        private bool _isAutomaticPayment;
        /// <summary>
        /// Most of these commands are created in the constructor; CheckReinstatementDetailsCommand
        /// is created in CreateReactiveTriggers and RestartPolicyCommand in LoadPageData.
        /// </summary>
        private ReactiveCommand<Unit, Unit> _payNowCommand;
        private ReactiveCommand<Unit, Unit> _iDCardCommand;
        private ReactiveCommand<Unit, Unit> _claimsCommand;
        private ReactiveCommand<Unit, Unit> _roadSideCommand;
        private ReactiveCommand<Unit, Unit> _policyDetailsCommand;
        private ReactiveCommand<Unit, Unit> _viewAllClaimsCommand;
        private ReactiveCommand<Unit, Unit> _newClaimCommand;
        private ReactiveCommand<Unit, Unit> _viewAllPaymentsCommand;
        private ReactiveCommand<PolicyModel, Unit> _policyDetailCommand;
        private ReactiveCommand<Unit, Unit> _callCommand;
        private ReactiveCommand<ReinstatementDetailsModel, Unit> _checkReinstatementDetailsCommand;
        private ReactiveCommand<Tuple<ReinstatementDetailsModel, ESignatureStatusModel>, Unit> _checkNotificationsCommand;
        private ReactiveCommand<Unit, Unit> _restartPolicyCommand;
        private ReactiveCommand<Unit, Unit> _closeCommand;
        private ReactiveCommand<Unit, Unit> _onCallCommand;
        /// <summary>
        /// Created in LoadPageData after a successful reinstatement payment; while it exists and is
        /// enabled, the first reactive subscription skips ShowNotificationCard so the success card
        /// stays up. OnTimedEvent stops and disposes it after the first tick.
        /// </summary>
        private System.Timers.Timer timer;
        private string _welcomeMessage;
        private RecentPaymentsListViewModel _recentPaymentsModel;
        private ObservableCollection<PolicyModel> _myPolicies;
        private List<ScheduledInstallmentModel> _scheduledInstallmentItems;
        private BillingDetailsModel _autoPayBillingDetails;
        private bool _paynowIsVisible;
        private bool _outstandingBalanceIsVisible;
        private bool _bigRedButtonIsVisible;
        private string _bigRedButtonMessage;
        private bool _agentPhoneNumberIsVisible;
        private bool _idCardButtonIsVisible;
        private bool _roadsideButtonIsVisible;
        private bool _claimsButtonIsVisible;
        private bool _buttonBoxIsVisible;
        private AgentDetailsModel _agentDetails;
        private bool _agentChannelVisibility;
        private bool _agentChannelVisibilityBRB;
        private bool _cvPolicyVisibility;
        private string _paymentDueMessage;

        /// <summary>
        /// Set only by SetWelcomeMessage during Init; the ordinal check skips notification when the
        /// text is unchanged, so a repeated Init with the same first name raises nothing.
        /// </summary>
        [Reactive] public string WelcomeMessage
        {
            get => _welcomeMessage;
            set
            {
                if (string.Equals(_welcomeMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _welcomeMessage, value);
                this.RaisePropertyChanged(nameof(WelcomeMessage));
            }
        }

        /// <summary>
        /// Replaced with a new list model each time GetPayments gets a successful history response
        /// while Policy is set.
        /// </summary>
        [Reactive] public RecentPaymentsListViewModel RecentPaymentsModel
        {
            get => _recentPaymentsModel;
            set
            {
                if (Equals(_recentPaymentsModel, value))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _recentPaymentsModel, value);
                this.RaisePropertyChanged(nameof(RecentPaymentsModel));
            }
        }

        /// <summary>
        /// Holds exactly one item, CurrentTerm, built by GetPolicies; each call creates a new
        /// collection, which the reference comparison in the setter always treats as a change.
        /// </summary>
        [Reactive] public ObservableCollection<PolicyModel> MyPolicies
        {
            get => _myPolicies;
            set
            {
                if (Equals(_myPolicies, value))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _myPolicies, value);
                this.RaisePropertyChanged(nameof(MyPolicies));                
            }
        }

        /// <summary>
        /// Assigned only when the background schedule fetch in LoadScheduledInstallment returns at
        /// least one installment; an empty or failed fetch keeps the previous list.
        /// </summary>
        [Reactive] public List<ScheduledInstallmentModel> ScheduledInstallmentItems
        {
            get => _scheduledInstallmentItems;
            set
            {
                if (Equals(_scheduledInstallmentItems, value))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _scheduledInstallmentItems, value);
                this.RaisePropertyChanged(nameof(ScheduledInstallmentItems));
            }
        }

        /// <summary>
        /// Billing details for the current term read from session state in
        /// LoadScheduledInstallment; RefreshPaymentCard reads AmountDue from it to decide whether a
        /// paid-in-full policy still hides pay now.
        /// </summary>
        [Reactive] public BillingDetailsModel AutoPayBillingDetails
        {
            get => _autoPayBillingDetails;
            set
            {
                if (Equals(_autoPayBillingDetails, value))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _autoPayBillingDetails, value);
                this.RaisePropertyChanged(nameof(AutoPayBillingDetails));
            }
        }

        /// <summary>
        /// Guard for LoadScheduledInstallment: true while the background schedule fetch runs and
        /// reset in its finally block, so a failed fetch does not leave it stuck at true.
        /// </summary>
        [ObservableAsProperty] public bool IsLoadingInstallments
        {
            get => _isLoadingInstallments;
            set
            {
                if (_isLoadingInstallments == value)
                {
                    return;
                }

                _isLoadingInstallments = value;
                this.RaisePropertyChanged(nameof(IsLoadingInstallments));
            }
        }

        /// <summary>
        /// In this class it is only set to true, after a non-empty payment schedule arrives; no
        /// code here sets it back to false.
        /// </summary>
        [ObservableAsProperty] public bool IsPaymentScheduleAvailable
        {
            get => _isPaymentScheduleAvailable;
            set
            {
                if (_isPaymentScheduleAvailable == value)
                {
                    return;
                }

                _isPaymentScheduleAvailable = value;
                this.RaisePropertyChanged(nameof(IsPaymentScheduleAvailable));
            }
        }

        /// <summary>
        /// Computed from BillingDetails.PaymentMethod and the policy's autopay flag in both billing
        /// subscriptions of CreateReactiveTriggers; a null payment method leaves the previous
        /// value, and a true value switches the due message to the automatic-payment text.
        /// </summary>
        [ObservableAsProperty] public bool IsAutomaticPayment
        {
            get => _isAutomaticPayment;
            set
            {
                if (_isAutomaticPayment == value)
                {
                    return;
                }

                _isAutomaticPayment = value;
                this.RaisePropertyChanged(nameof(IsAutomaticPayment));
            }
        }

        /// <summary>
        /// Runs ExecutePayNowCommand, which picks the log event from reinstatement eligibility and
        /// hands current and renewal terms to the payment flow service.
        /// </summary>
        public ReactiveCommand<Unit, Unit> PayNowCommand
        {
            get => _payNowCommand;
            set
            {
                if (Equals(_payNowCommand, value))
                {
                    return;
                }

                _payNowCommand = value;
                this.RaisePropertyChanged(nameof(PayNowCommand));
            }
        }

        /// <summary>
        /// Runs ExecuteIDCardCommand, which first passes the current term through IsIdCardAllowed
        /// and returns without logging when it fails.
        /// </summary>
        public ReactiveCommand<Unit, Unit> IDCardCommand
        {
            get => _iDCardCommand;
            set
            {
                if (Equals(_iDCardCommand, value))
                {
                    return;
                }

                _iDCardCommand = value;
                this.RaisePropertyChanged(nameof(IDCardCommand));
            }
        }

        public ReactiveCommand<Unit, Unit> ClaimsCommand
        {
            get => _claimsCommand;
            set
            {
                if (Equals(_claimsCommand, value))
                {
                    return;
                }

                _claimsCommand = value;
                this.RaisePropertyChanged(nameof(ClaimsCommand));
            }
        }

        /// <summary>
        /// Runs ExecuteRoadSideCommandAsync; the RoadsideDay2 flag chooses between two roadside
        /// pages.
        /// </summary>
        public ReactiveCommand<Unit, Unit> RoadSideCommand
        {
            get => _roadSideCommand;
            set
            {
                if (Equals(_roadSideCommand, value))
                {
                    return;
                }

                _roadSideCommand = value;
                this.RaisePropertyChanged(nameof(RoadSideCommand));
            }
        }

        public ReactiveCommand<Unit, Unit> PolicyDetailsCommand
        {
            get => _policyDetailsCommand;
            set
            {
                if (Equals(_policyDetailsCommand, value))
                {
                    return;
                }

                _policyDetailsCommand = value;
                this.RaisePropertyChanged(nameof(PolicyDetailsCommand));
            }
        }

        public ReactiveCommand<Unit, Unit> ViewAllClaimsCommand
        {
            get => _viewAllClaimsCommand;
            set
            {
                if (Equals(_viewAllClaimsCommand, value))
                {
                    return;
                }

                _viewAllClaimsCommand = value;
                this.RaisePropertyChanged(nameof(ViewAllClaimsCommand));
            }
        }

        public ReactiveCommand<Unit, Unit> NewClaimCommand
        {
            get => _newClaimCommand;
            set
            {
                if (Equals(_newClaimCommand, value))
                {
                    return;
                }

                _newClaimCommand = value;
                this.RaisePropertyChanged(nameof(NewClaimCommand));
            }
        }

        /// <summary>
        /// Runs ExecuteViewAllPaymentsCommandAsync; the EnableAutomaticPayments flag chooses which
        /// payments page opens.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ViewAllPaymentsCommand
        {
            get => _viewAllPaymentsCommand;
            set
            {
                if (Equals(_viewAllPaymentsCommand, value))
                {
                    return;
                }

                _viewAllPaymentsCommand = value;
                this.RaisePropertyChanged(nameof(ViewAllPaymentsCommand));
            }
        }

        /// <summary>
        /// Takes the tapped policy as its parameter; GetPayments also hands this same command to
        /// the recent-payments list, so taps there open policy details too.
        /// </summary>
        public ReactiveCommand<PolicyModel, Unit> PolicyDetailCommand
        {
            get => _policyDetailCommand;
            set
            {
                if (Equals(_policyDetailCommand, value))
                {
                    return;
                }

                _policyDetailCommand = value;
                this.RaisePropertyChanged(nameof(PolicyDetailCommand));
            }
        }

        /// <summary>
        /// Dials App.Settings.CompanyPhone straight away, with no confirmation popup and no
        /// clipboard fallback, unlike OnCallCommand.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CallCommand
        {
            get => _callCommand;
            set
            {
                if (Equals(_callCommand, value))
                {
                    return;
                }

                _callCommand = value;
                this.RaisePropertyChanged(nameof(CallCommand));
            }
        }

        /// <summary>
        /// Its can-execute stays false while ReinstatementDetails is null; the WhenAnyValue pipe at
        /// the end of CreateReactiveTriggers invokes it on each change, so payments reload only for
        /// non-null details.
        /// </summary>
        public ReactiveCommand<ReinstatementDetailsModel, Unit> CheckReinstatementDetailsCommand
        {
            get => _checkReinstatementDetailsCommand;
            private set
            {
                if (Equals(_checkReinstatementDetailsCommand, value))
                {
                    return;
                }

                _checkReinstatementDetailsCommand = value;
                this.RaisePropertyChanged(nameof(CheckReinstatementDetailsCommand));
            }
        }

        /// <summary>
        /// This command is private and is never assigned.
        /// </summary>
        private ReactiveCommand<Tuple<ReinstatementDetailsModel, ESignatureStatusModel>, Unit>
            CheckNotificationsCommand
        {
            get => _checkNotificationsCommand;
            set
            {
                if (Equals(_checkNotificationsCommand, value))
                {
                    return;
                }

                _checkNotificationsCommand = value;
                this.RaisePropertyChanged(nameof(CheckNotificationsCommand));
            }
        }

        /// <summary>
        /// Assigned only in LoadPageData when the UseBigRedButton flag is on and the policy is
        /// cancelled; in every other case it stays null, so a binding to it has no command to run.
        /// </summary>
        public ReactiveCommand<Unit, Unit> RestartPolicyCommand
        {
            get => _restartPolicyCommand;
            private set
            {
                if (Equals(_restartPolicyCommand, value))
                {
                    return;
                }

                _restartPolicyCommand = value;
                this.RaisePropertyChanged(nameof(RestartPolicyCommand));
            }
        }

        /// <summary>
        /// Hides the big red button and logs the same event name as accepting the call popup; it
        /// leaves the notification card as it is.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand
        {
            get => _closeCommand;
            set
            {
                if (Equals(this._closeCommand, value))
                {
                    return;
                }

                _closeCommand = value;
                this.RaisePropertyChanged(nameof(CloseCommand));
            }
        }

        /// <summary>
        /// Shows a confirmation popup with the customer service number before dialing;
        /// ExecuteCallCommandAsync holds the clipboard fallback for devices that cannot dial.
        /// </summary>
        public ReactiveCommand<Unit, Unit> OnCallCommand
        {
            get => _onCallCommand;
            set
            {
                if (Equals(this._onCallCommand, value))
                {
                    return;
                }

                _onCallCommand = value;
                this.RaisePropertyChanged(nameof(OnCallCommand));
            }
        }

        /// <summary>
        /// Plain MAUI command for the error layout; it reruns LoadPageData, which sets PageState to
        /// None on success or back to Error on a new failure. It does not switch to Loading first,
        /// so the error layout stays until the reload finishes.
        /// </summary>
        public Microsoft.Maui.Controls.Command PageRetryCommand { get; }

        /// <summary>
        /// Set true by the second billing subscription when any amount is due, and set false for
        /// ineligible reinstatements, paid-in-full policies and a payment card whose title is
        /// $0.00.
        /// </summary>
        [Reactive] public bool PaynowIsVisible
        {
            get => _paynowIsVisible;
            set
            {
                if (this._paynowIsVisible == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _paynowIsVisible, value);
                this.RaisePropertyChanged(nameof(PaynowIsVisible));
            }
        }

        /// <summary>
        /// In this class it is only set to true, by the second billing subscription when the
        /// reinstatement details report an outstanding balance above zero.
        /// </summary>
        [Reactive] public bool OutstandingBalanceIsVisible
        {
            get => _outstandingBalanceIsVisible;
            set
            {
                if (this._outstandingBalanceIsVisible == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _outstandingBalanceIsVisible, value);
                this.RaisePropertyChanged(nameof(OutstandingBalanceIsVisible));
            }
        }

        /// <summary>
        /// Shown for policies whose reinstatement details say not eligible and whose reinstatement
        /// is not already complete; hidden again by the close, call and restart actions.
        /// </summary>
        [Reactive] public bool BigRedButtonIsVisible
        {
            get => _bigRedButtonIsVisible;
            set
            {
                if (this._bigRedButtonIsVisible == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _bigRedButtonIsVisible, value);
                this.RaisePropertyChanged(nameof(BigRedButtonIsVisible));
            }
        }

        /// <summary>
        /// Fixed resource texts; unlike BigRedButtonMessage they do not depend on brand, product or
        /// channel.
        /// </summary>
        public string BigRedButtonTitle { get => AppResources.BigRedButtonTitle; }

        public string BigRedButtonButtonTitle { get => AppResources.BigRedButtonButtonTitle; }

        /// <summary>
        /// Chosen once in Init from product, brand, channel and the EnableCVPolicy flag.
        /// </summary>
        [Reactive] public string BigRedButtonMessage
        {
            get => _bigRedButtonMessage;
            set
            {
                if (string.Equals(_bigRedButtonMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _bigRedButtonMessage, value);
                this.RaisePropertyChanged(nameof(BigRedButtonMessage));
            }
        }

        public string BigRedButtonSubMessage { get => AppResources.BigRedButtonSubMessage; }

        /// <summary>
        /// Computed once in Init from the cancelled flag, brand and distribution channel.
        /// </summary>
        [Reactive] public bool AgentPhoneNumberIsVisible
        {
            get => _agentPhoneNumberIsVisible;
            set
            {
                if (_agentPhoneNumberIsVisible == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _agentPhoneNumberIsVisible, value);
                this.RaisePropertyChanged(nameof(AgentPhoneNumberIsVisible));
            }
        }

        /// <summary>
        /// The ID card, roadside and claims flags are set once in Init and feed ButtonBoxIsVisible,
        /// which is computed right after them.
        /// </summary>
        [Reactive] public bool IDCardButtonIsVisible
        {
            get => _idCardButtonIsVisible;
            set
            {
                if (_idCardButtonIsVisible == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _idCardButtonIsVisible, value);
                this.RaisePropertyChanged(nameof(IDCardButtonIsVisible));
            }
        }

        [Reactive] public bool RoadsideButtonIsVisible
        {
            get => _roadsideButtonIsVisible;
            set
            {
                if (_roadsideButtonIsVisible == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _roadsideButtonIsVisible, value);
                this.RaisePropertyChanged(nameof(RoadsideButtonIsVisible));
            }
        }

        [Reactive] public bool ClaimsButtonIsVisible
        {
            get => _claimsButtonIsVisible;
            set
            {
                if (_claimsButtonIsVisible == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _claimsButtonIsVisible, value);
                this.RaisePropertyChanged(nameof(ClaimsButtonIsVisible));
            }
        }

        /// <summary>
        /// Hides the whole row of buttons; it is derived in Init after the three button flags, so a
        /// later change to any of them does not update it.
        /// </summary>
        [Reactive] public bool ButtonBoxIsVisible
        {
            get => _buttonBoxIsVisible;
            set
            {
                if (_buttonBoxIsVisible == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _buttonBoxIsVisible, value);
                this.RaisePropertyChanged(nameof(ButtonBoxIsVisible));
            }
        }

        /// <summary>
        /// Taken from Policy.AgentDetails in Init; null when the policy or its agent details are
        /// missing.
        /// </summary>
        [Reactive] public AgentDetailsModel AgentDetails
        {
            get => _agentDetails;
            set
            {
                if (Equals(_agentDetails, value))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _agentDetails, value);
                this.RaisePropertyChanged(nameof(AgentDetails));
            }
        }

        /// <summary>
        /// Starts false, as a bool field, until LoadPageData writes it.
        /// </summary>
        [Reactive] public bool AgentChannelVisibility
        {
            get => _agentChannelVisibility;
            set
            {
                if (_agentChannelVisibility == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _agentChannelVisibility, value);
                this.RaisePropertyChanged(nameof(AgentChannelVisibility));
            }
        }

        /// <summary>
        /// True only for Agency-channel policies on App.IsBrandJALTARIX or App.IsBrandJALTARIX360,
        /// or on App.IsBrandDirectAuto with a CV product; recomputed on every LoadPageData.
        /// </summary>
        [Reactive] public bool AgentChannelVisibilityBRB
        {
            get => _agentChannelVisibilityBRB;
            set
            {
                if (_agentChannelVisibilityBRB == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _agentChannelVisibilityBRB, value);
                this.RaisePropertyChanged(nameof(AgentChannelVisibilityBRB));
            }
        }

        /// <summary>
        /// Requires the EnableCVPolicy flag, a CV product and either App.IsBrandJALTARIX or
        /// App.IsBrandDirectAuto; recomputed on every LoadPageData.
        /// </summary>
        [Reactive] public bool CvPolicyVisibility
        {
            get => _cvPolicyVisibility;
            set
            {
                if (_cvPolicyVisibility == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _cvPolicyVisibility, value);
                this.RaisePropertyChanged(nameof(CvPolicyVisibility));
            }
        }

        /// <summary>
        /// Starts as the standard due text from the constructor and is switched to the
        /// automatic-payment text by the billing subscriptions; nothing in this class switches it
        /// back.
        /// </summary>
        [Reactive] public string PaymentDueMessage
        {
            get => _paymentDueMessage;
            set
            {
                if (string.Equals(_paymentDueMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _paymentDueMessage, value);
                this.RaisePropertyChanged(nameof(PaymentDueMessage));
            }
        }

        /// <summary>
        /// Wires services and commands and ends with CreateReactiveTriggers, whose subscriptions
        /// drive most visibility flags. The idc and p arguments are kept as fields; the remaining
        /// services and both option values come from Service&lt;T&gt;().
        /// </summary>
        public DashboardViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p,
            INavigationService n,
            IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
        {
            // Default text; the billing subscriptions may replace it once an automatic payment
            // method is detected.
            PaymentDueMessage = AppResources.PaymentDueText;
            _idCardSvc = idc;
            _featureManager = Service<IFeatureChecker>();
            _paymentFlowService = Service<IPaymentFlowService>();
            _bridgeService = Service<IBridgeService>();
            _clientInfo = Service<IOptions<ClientInfo>>().Value;
            _endpoints = Service<IOptions<EndpointOptions>>().Value;
            _mobileAirshipService = Service<IMobileAirshipService>();
            _popUpHelper = p;
            IDCardCommand = ReactiveCommand.CreateFromTask(ExecuteIDCardCommand);
            PayNowCommand = ReactiveCommand.CreateFromTask(ExecutePayNowCommand);
            ClaimsCommand = ReactiveCommand.CreateFromTask(ExecuteClaimsCommandAsync);
            RoadSideCommand = ReactiveCommand.CreateFromTask(ExecuteRoadSideCommandAsync);

            // The explicit PolicyModel parameter makes this a ReactiveCommand<PolicyModel, Unit>;
            // GetPayments reuses this instance for the recent-payments list.
            PolicyDetailCommand =
                ReactiveCommand.CreateFromTask(async (PolicyModel policy) =>
                    await ExecutePolicyDetailCommandAsync(policy));

            ViewAllPaymentsCommand = ReactiveCommand.CreateFromTask(ExecuteViewAllPaymentsCommandAsync);
            CallCommand = ReactiveCommand.Create(CallInsuranceCompany);
            CloseCommand = ReactiveCommand.Create(ExecuteCloseCommandAsync);
            OnCallCommand = ReactiveCommand.Create(ExecuteCallCommandAsync);
            PageRetryCommand = new Microsoft.Maui.Controls.Command(async () => { await LoadPageData(); });

            // Set before CreateReactiveTriggers, whose WhenAny subscriptions fire once immediately
            // with the current values and may read the notification service.
            _notificationService.FullyLoggedIn = true;

            // WhenAny and WhenAnyValue emit the current values as soon as they are subscribed, so
            // the subscriptions run once here with whatever billing and reinstatement details are
            // already set.
            CreateReactiveTriggers();

            // Only brands without App.IsBrandDirectAuto get this header height; the
            // App.IsBrandDirectAuto brand keeps whatever value HeaderHeightPercent already has.
            if (!App.IsBrandDirectAuto)
            {
                HeaderHeightPercent = 19;
            }
        }

        /// <summary>
        /// Dismisses the big red button without any navigation or popup.
        /// </summary>
        private async void ExecuteCloseCommandAsync()
        {
            LoggingService.LogEvent(LogEventNames.Home_Brand_Return);

            BigRedButtonIsVisible = false;
        }

        /// <summary>
        /// Asks for confirmation before dialing the customer service number. On accept it hides the
        /// popup and the big red button, then tries the dialer; if PlacePhoneCall returns false it
        /// copies the number to the clipboard and explains that in a second one-button popup. Any
        /// exception thrown while showing the first popup is swallowed.
        /// </summary>
        private async void ExecuteCallCommandAsync()
        {
            try
            {
                await _popupHelper.ShowPopup(new PopUpConfigModel
                {
                    Title = string.Empty,
                    Description = AppSettings.CustomerServicePhone,
                    DescriptionTextType = Microsoft.Maui.TextType.Text,
                    ButtonMode = Constants.PopUpButtonMode.TwoButtons,
                    DeclineAction = () => { _popupHelper.HidePopup(); },
                    DeclineButtonTitle = AppResources.CancelButtonText,
                    AcceptButtonTitle = AppResources.PageContentWordCall,
                    AcceptAction = async () =>
                    {
                        _popupHelper.HidePopup();
                        LoggingService.LogEvent(LogEventNames.Home_Brand_Return);

                        BigRedButtonIsVisible = false;

                        if (!_essentialsWrapper.PlacePhoneCall(AppSettings.CustomerServicePhone))
                        {
                            await _essentialsWrapper.SendToClipboard(AppSettings.CustomerServicePhone);

                            await _popupHelper.ShowPopup(new PopUpConfigModel
                            {
                                Title = AppResources.PageContentWordsNumberSentToClipboard,
                                Description = AppResources.PageContentWordsCannotDialPhone,
                                DescriptionTextType = Microsoft.Maui.TextType.Text,
                                ButtonMode = Constants.PopUpButtonMode.OneButton,
                                AcceptAction = () => { _popupHelper.HidePopup(); },
                                AcceptButtonTitle = AppResources.PageContentWordClose,
                                AllowBackgroundTapToClose = true
                            });
                        }
                    },
                    AllowBackgroundTapToClose = true
                });
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Fires once, 90 seconds after a successful reinstatement payment was found in
        /// LoadPageData, since the interval is in milliseconds. It shows whatever notification card
        /// is now due, then stops and disposes the timer; Stop leaves Enabled false, so the
        /// reactive subscription may show cards again.
        /// </summary>
        private async void OnTimedEvent(Object sender, System.Timers.ElapsedEventArgs e)
        {
            await ShowNotificationCard();
            timer.Stop();
            timer.Dispose();
        }

        /// <summary>
        /// Runs on navigation to the page: it sets the loading state, lets the base class
        /// initialise first because every flag below reads Policy, then starts the welcome message,
        /// two feature-flag lookups and the e-sign URL lookup together and awaits them only after
        /// the local values are computed. PageState is left at Loading here; LoadPageData, run from
        /// ViewIsAppearing, moves it on.
        /// </summary>
        public async override Task Init(NavModel initData)
        {
            PageState = LayoutState.Loading;

            await base.Init(initData);

            UseGenericHeader = true;

            // Started without awaiting so the four lookups overlap with each other and with the
            // local brand and product checks below.
            var welcomeMessageTask = SetWelcomeMessage();

            var enableCvFeature = _featureManager.IsEnabledAsync("EnableCVPolicy");
            var enablePushFeature = _featureManager.IsEnabledAsync("EnablePushNotifications");

            var getEsignUrlTask = GetEsignURL();

            #region Button Visibilities

            // Product codes are compared with exact, case-sensitive string equality; a null Policy
            // or product makes every product check false.
            var product = Policy?.Product;
            var isCV = product == "CV";
            var isHO = product == "HO";
            var isDA = App.IsBrandDirectAuto;
            var isEN = App.IsBrandEncompass;
            var isJALTARIX = App.IsBrandJALTARIX;
            var isC360 = App.IsBrandJALTARIX360;
            var isC360HomePolicy = isC360 && isHO;
            // A null policy or flag set counts as not cancelled, and a null channel counts as not
            // Agency.
            bool isPolicyCancelled = Policy?.Flags?.IsCancelled ?? false;
            bool isDistChanAgency = Policy?.DistributionChannel == Channel.Agency;

            await welcomeMessageTask;

            // The CV flag feeds the big red button message below; the push flag decides the opt-in
            // call at the end.
            var enableCVPolicy = await enableCvFeature;
            var airshipPushNotificationFeatureFlagEnabled = await enablePushFeature;
            // _esignURL is only set here, so the e-sign prompt shown from ViewIsAppearing depends
            // on App.ShouldCheckESign as it was at Init time.
            _esignURL = await getEsignUrlTask;

            // Insured Phone Visibility
            var isAgentPhoneVisible = isDA || ((isJALTARIX || isC360) && !isDistChanAgency);
            // The agent phone number is shown only for cancelled policies, on Direct Auto, or on
            // the two JALTARIX brands when the policy is not sold through an agency.
            AgentPhoneNumberIsVisible = isPolicyCancelled && isAgentPhoneVisible;

            // My Agent
            AgentDetails = Policy?.AgentDetails;

            // ID Card
            IDCardButtonIsVisible = _idCardSvc.CanShowIDCardButton(CurrentTerm);

            // Claims
            ClaimsButtonIsVisible = !isEN || !isHO;

            // Roadside
            if (isJALTARIX && isDistChanAgency && !isCV)
            {
                // App.IsBrandJALTARIX policies sold through an agency get no roadside button
                // unless the product is CV.
                RoadsideButtonIsVisible = false;
            }
            else
            {
                // Outside that case the button shows on every brand but App.IsBrandEncompass;
                // there it shows only for the PPPA, PPA, PKG and CV product codes. Example: an
                // App.IsBrandEncompass policy with product HO gets false.
                RoadsideButtonIsVisible = (!isEN || product == "PPPA" ||
                                           product == "PPA" ||
                                           product == "PKG") || isCV;
            }

            // Big Red Button
            if (isCV && enableCVPolicy && (isJALTARIX || isDA))
            {
                // True for every channel but Agency (FieldSales included), so only agency
                // policies get the independent-agent message.
                bool isNonAgencyChannel = !isDistChanAgency;
                // Trace: a CV product with the flag on and a non-Agency channel gives
                // BigRedButtonMessageDirectAuto on App.IsBrandDirectAuto and
                // BigRedButtonMessageCVDirect on App.IsBrandJALTARIX; an Agency policy gives
                // BigRedButtonMessageCVIA on either brand.
                BigRedButtonMessage = isNonAgencyChannel
                    ? isDA
                        ? AppResources.BigRedButtonMessageDirectAuto
                        : AppResources.BigRedButtonMessageCVDirect
                    : AppResources.BigRedButtonMessageCVIA;
            }
            else
            {
                // Every other case, including a CV policy with the flag off, falls back to
                // BigRedButtonMessageJALTARIX for App.IsBrandJALTARIX and BigRedButtonMessageCore
                // otherwise.
                BigRedButtonMessage = isJALTARIX
                    ? AppResources.BigRedButtonMessageJALTARIX
                    : AppResources.BigRedButtonMessageCore;
            }

            #endregion

            // The whole button box is hidden for cancelled policies and for JALTARIX360 home
            // policies, even when a single button inside it would be visible.
            ButtonBoxIsVisible = !isC360HomePolicy && !isPolicyCancelled && (IDCardButtonIsVisible || RoadsideButtonIsVisible || ClaimsButtonIsVisible);

            // Push opt-in is handled last, after all visibility flags are set, and only when the
            // EnablePushNotifications flag is on.
            if (airshipPushNotificationFeatureFlagEnabled)
            {
                await _mobileAirshipService.HandlePushNotificationOptInAsync(Policy);
            }
        }

        /// <summary>
        /// Each appearance reloads the page: LoadPageData runs alongside the payment history fetch,
        /// and only after both finish is the DashboardDisplayed message sent. The e-sign prompt and
        /// then the deep-link handling run after that, so a deep link is handled only once
        /// CheckESignStatus has returned.
        /// </summary>
        public async override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            await Task.WhenAll(LoadPageData(), RunNonBlockingTasks());
            WeakReferenceMessenger.Default.Send(new DashboardMessage("DashboardDisplayed"));
            await CheckESignStatus();
            await _notificationService.CheckDeepLinkAndHandleAfterLoginAsync();
        }

        /// <summary>
        /// Only awaits GetPayments; ViewIsAppearing still awaits it, so the DashboardDisplayed
        /// message is sent only after the payment history fetch ends.
        /// </summary>
        private async Task RunNonBlockingTasks()
        {
            await GetPayments();
        }

        /// <summary>
        /// Loads the per-appearance data inside one try: any exception, before or after PageState
        /// is set to None, is logged and switches the page to the Error layout, from which
        /// PageRetryCommand calls this method again.
        /// </summary>
        private async Task LoadPageData()
        {
            try
            {
                // The flag lookup starts first so it overlaps GetPolicies; the second await below
                // only reads the already completed task.
                var useBigRedButtonFeatureFlagTask = _featureManager.IsEnabledAsync("UseBigRedButton");
                await Task.WhenAll(GetPolicies(), useBigRedButtonFeatureFlagTask);
                // LoadScheduledInstallment returns void, so this call is not awaited; it starts
                // its own background work and hands control back at its first await.
                LoadScheduledInstallment();

                if (await useBigRedButtonFeatureFlagTask)
                {
                    // Only cancelled policies get big red button handling here; an active policy
                    // leaves BigRedButtonIsVisible and RestartPolicyCommand as they are.
                    if (Policy?.Flags?.IsCancelled == true)
                    {
                        bool isReinstatementComplete = _notificationService.ReinstatementComplete;

                        // IsEligible == false is false for null details, so missing details keep
                        // the button hidden. The notification card takes the opposite visibility,
                        // so only one of the two shows.
                        BigRedButtonIsVisible = ReinstatementDetails?.IsEligible == false && !isReinstatementComplete;
                        NotificationCardIsVisible = !BigRedButtonIsVisible;
                        RestartPolicyCommand = ReactiveCommand.CreateFromTask(ExecuteRestartPolicyCommandAsync);
                    }
                }

                // Reads the PaymentProcessed entry from session state; only a reinstatement
                // payment that was submitted successfully starts the timer and the success card.
                var paymentConfirmationResponse =
                    await _stateManagerContainer.Session.GetAsync<PaymentSubmissionStatusModel>("PaymentProcessed");
                if (paymentConfirmationResponse is { IsReinstatement: true, IsPaymentSubmissionSuccessful: true })
                {
                    // The interval is in milliseconds, so the tick comes 90 seconds later; until
                    // then the first reactive subscription does not replace the success card.
                    // Enabled = true starts the timer at once.
                    timer = new System.Timers.Timer
                    {
                        Interval = 90000,
                        Enabled = true,
                    };
                    timer.Elapsed += OnTimedEvent;

                    // The success card replaces whatever notification card is showing at this
                    // point.
                    var successCard =
                        await NotificationCardFactory.Build(NotificationType.ReinstatementSuccess);

                    NotificationCard = successCard.GetCard();
                    NotificationCardIsVisible = successCard != null;
                }


                if (await _featureManager.IsEnabledAsync("DisplayMyAgentOnDashboard"))
                {
                    // With the flag on, the agent section is hidden only for JALTARIX policies
                    // outside the Agency channel. With the flag off, AgentChannelVisibility keeps
                    // its current value.
                    AgentChannelVisibility = !(App.IsBrandJALTARIX &&
                                               Policy?.DistributionChannel != Channel.Agency);
                }

                // Recomputed here rather than reused from Init because this method runs on each
                // appearance.
                var product = Policy?.Product;
                var isCV = product == "CV";
                // Example: App.IsBrandDirectAuto with product HO and an Agency channel gives
                // false; App.IsBrandJALTARIX360 with any product and an Agency channel gives true.
                AgentChannelVisibilityBRB = ((App.IsBrandDirectAuto && isCV) || App.IsBrandJALTARIX || App.IsBrandJALTARIX360) && Policy?.DistributionChannel == Channel.Agency;
                // Loading ends here, before the CV flag and ID card work below finish; a failure
                // in that later work still switches the page to Error.
                PageState = LayoutState.None;


                var enableCVPolicy = await _featureManager.IsEnabledAsync("EnableCVPolicy");
                CvPolicyVisibility = (App.IsBrandJALTARIX || App.IsBrandDirectAuto) && isCV && enableCVPolicy;
                // Checked for the current term on each load; the download then starts only when
                // PolicyAllowsIDCard passes.
                DetectIsSingleIDCardPDF(CurrentTerm);

                if (_idCardSvc.PolicyAllowsIDCard(CurrentTerm))
                {
                    await StartIDCardDownLoad(CurrentTerm);
                }
            }
            catch (Exception exc)
            {
                LoggingService.LogException(exc);
                PageState = LayoutState.Error;
            }
        }

        /// <summary>
        /// Creates the command and three subscriptions that keep card, button and payment state in
        /// step with the inherited ReinstatementDetails, ESignatureStatus, BillingDetails and
        /// RenewalBillingDetails. Called once from the constructor; no subscription is disposed
        /// anywhere in this class, so they live as long as the view model.
        /// </summary>
        private void CreateReactiveTriggers()
        {
            // Can-execute is true whenever ReinstatementDetails is non-null.
            var canCheckReinstatementDetails = this.WhenAny(x => x.ReinstatementDetails,
                x => x.GetValue() != null);

            // The argument is ignored; each run just reloads the payment history.
            CheckReinstatementDetailsCommand = ReactiveCommand.CreateFromTask(async (ReinstatementDetailsModel _) =>
            {
                await GetPayments();
            }, canCheckReinstatementDetails);


            // Fires once on subscribe and again on every change of any of the three values, each
            // time receiving all three current values.
            this.WhenAny(x => x.ReinstatementDetails,
                    x => x.ESignatureStatus,
                    x => x.BillingDetails,
                    (f, e, b) => new Tuple<ReinstatementDetailsModel, ESignatureStatusModel, BillingDetailsModel>(
                        f.Value, e.Value, b.Value))
                .Subscribe(async values =>
                {
                    // Example: AmountDueToReinstate 0 with no e-signature status and no billing
                    // details shows nothing; non-null billing details alone are enough to refresh
                    // the card.
                    if (values.Item1?.AmountDueToReinstate > 0 || values.Item2 != null || values.Item3 != null)
                    {
                        // wait for any potential modal popup to finish
                        if (timer == null || !timer.Enabled)
                        {
                            await ShowNotificationCard();
                        }
                    }

                    // Unlike LoadPageData, this path checks neither the UseBigRedButton flag nor
                    // the cancelled flag; any non-null reinstatement details set the button from
                    // IsEligible and the completion flag.
                    if (values.Item1 != null)
                    {
                        bool isReinstatementComplete = _notificationService.ReinstatementComplete;

                        BigRedButtonIsVisible = !values.Item1.IsEligible && !isReinstatementComplete;
                    }

                    if (values.Item3 != null)
                    {
                        // Read fresh on each callback; a null policy or flag set counts as not
                        // enrolled, because only a true value passes the autopay check.
                        var autoPayFlag = Policy?.Flags?.IsEnrolledInAutoPay;

                        try
                        {
                            if (BillingDetails?.PaymentMethod != null)
                            {
                                // The payment method counts as automatic when it is AC or AS
                                // exactly, or when it contains auto pay, autopay or eft in any
                                // case. It also counts as automatic when the policy is enrolled in
                                // autopay on the JALTARIX or Direct Auto brands.
                                IsAutomaticPayment = BillingDetails.PaymentMethod.Equals("AC") ||
                                                     BillingDetails.PaymentMethod.Equals("AS") ||
                                                     BillingDetails.PaymentMethod.ToLower().Contains("auto pay") ||
                                                     BillingDetails.PaymentMethod.ToLower().Contains("autopay") ||
                                                     BillingDetails.PaymentMethod.ToLower().Contains("eft") ||
                                                     (autoPayFlag == true && (App.IsBrandJALTARIX ||
                                                                            App.IsBrandDirectAuto));

                                // Example: a payment method of Monthly EFT lower-cases to monthly
                                // eft, which contains eft, so it is automatic; ac does not match
                                // because the AC and AS checks are exact and case-sensitive. Here
                                // the method is copied to App.BillingDetailsPaymentMethod whether
                                // or not it is automatic.
                                App.BillingDetailsPaymentMethod = BillingDetails.PaymentMethod;
                            }
                        }
                        catch
                        {
                        }

                        // Only switches to the automatic-payment text; a non-automatic result does
                        // not restore PaymentDueText.
                        if (IsAutomaticPayment)
                        {
                            PaymentDueMessage = AppResources.AutoPaymentDueText;
                        }
                    }
                });

            // Pay-now subscription: it fires on subscribe and whenever billing, renewal billing or
            // reinstatement details change.
            this.WhenAny(x => x.BillingDetails,
                    x => x.RenewalBillingDetails,
                    x => x.ReinstatementDetails,
                    (b, r, f) => new Tuple<BillingDetailsModel, BillingDetailsModel, ReinstatementDetailsModel>(
                        b.Value, r.Value, f.Value))
                .Subscribe(async values =>
                {
                    // Any positive amount due on either billing, a positive amount to reinstate or
                    // a positive outstanding balance turns pay now on; null details count as
                    // nothing due.
                    if (
                        values.Item1?.AmountDue > 0 ||
                        values.Item2?.AmountDue > 0 ||
                        values.Item3?.AmountDueToReinstate > 0 ||
                        values.Item3?.OutstandingBalance > 0
                    )
                    {
                        PaynowIsVisible = true;
                        if (values.Item3?.AmountDueToReinstate > 0)
                        {
                            // If the policy is not eligible for reinstatement, payment isnt visible for reinstating
                            if (values.Item3?.IsEligible == false)
                            {
                                // Trace: AmountDueToReinstate 50, IsEligible false and
                                // OutstandingBalance 0 leave PaynowIsVisible false; with
                                // OutstandingBalance 20 the block below turns it back on and shows
                                // the outstanding balance.
                                PaynowIsVisible = !PaynowIsVisible;
                            }
                        }

                        if (values.Item3?.OutstandingBalance > 0)
                        {
                            OutstandingBalanceIsVisible = true;
                            PaynowIsVisible = true;
                        }
                    }

                    // Hide Payment Due if policy is paid in full
                    if (Policy?.Flags != null && Policy.Flags.ShowAsPaidInFull)
                    {
                        // Paid in full overrides every amount checked above and also hides the
                        // notification card.
                        PaynowIsVisible = false;
                        NotificationCardIsVisible = false;
                    }

                    // Runs only when renewal billing details exist, yet it reads the current
                    // BillingDetails payment method with the same rules as the first subscription;
                    // here App.BillingDetailsPaymentMethod is copied only when the method is
                    // automatic.
                    if (values.Item2 != null)
                    {
                        var autoPayFlag = Policy?.Flags?.IsEnrolledInAutoPay;
                        if (BillingDetails?.PaymentMethod != null)
                        {
                            IsAutomaticPayment = BillingDetails.PaymentMethod.Equals("AC") ||
                                                 BillingDetails.PaymentMethod.Equals("AS") ||
                                                 BillingDetails.PaymentMethod.ToLower().Contains("auto pay") ||
                                                 BillingDetails.PaymentMethod.ToLower().Contains("autopay") ||
                                                 BillingDetails.PaymentMethod.ToLower().Contains("eft") ||
                                                 (autoPayFlag == true && (App.IsBrandJALTARIX || App.IsBrandDirectAuto));

                            if (IsAutomaticPayment)
                            {
                                App.BillingDetailsPaymentMethod = BillingDetails.PaymentMethod;
                                PaymentDueMessage = AppResources.AutoPaymentDueText;
                            }
                        }

                        // Reloads installments and the payment card each time renewal billing
                        // details are present; the IsLoadingInstallments check in that method
                        // skips a schedule fetch while one is already running.
                        LoadScheduledInstallment();
                    }
                });

            // Feeds each ReinstatementDetails value, including the initial one, to the command;
            // InvokeCommand skips values while the command cannot execute, so null details do
            // nothing.
            this.WhenAnyValue(x => x.ReinstatementDetails)
                .InvokeCommand(this, x => x.CheckReinstatementDetailsCommand);
        }

        /// <summary>
        /// Rebuilds the payment-due card and the pay-now flag from the card factory and
        /// AutoPayBillingDetails. Called from the first background task in LoadScheduledInstallment
        /// after AutoPayBillingDetails has been read.
        /// </summary>
        private async Task RefreshPaymentCard()
        {
            // A null card means there is no payment due card, so the card is hidden.
            var paymentCard = await NotificationCardFactory.Build(NotificationType.PaymentDue);
            if (paymentCard == null)
            {
                NotificationCardIsVisible = false;
                return;
            }

            // A card of any other kind that is already showing is left in place; only an empty
            // slot or an existing payment card is replaced.
            if (NotificationCard is not null and not PaymentNotificationCard)
            {
                return;
            }

            NotificationCard = paymentCard.GetCard();
            NotificationCardIsVisible = paymentCard != null;
            // A title of exactly $0.00 hides both the card and pay now; any other spelling of a
            // zero amount does not match.
            if (NotificationCard.Title == "$0.00")
            {
                NotificationCardIsVisible = false;
                PaynowIsVisible = false;
            }

            // Example: AmountDue 25 with ShowAsPaidInFull true hides pay now; AmountDue 0, or
            // ShowAsPaidInFull false or null, leaves it as set above.
            bool hasAmountDue = AutoPayBillingDetails.AmountDue > 0;
            if (!hasAmountDue) return;

            var showAsPaidInFull = Policy?.Flags?.ShowAsPaidInFull;
            if (!(showAsPaidInFull != null && showAsPaidInFull.Value)) return;

            PaynowIsVisible = false;
        }

        /// <summary>
        /// Starts two background jobs: the first runs on every call and refreshes the notification
        /// card, AutoPayBillingDetails and the payment card; the second fetches the payment
        /// schedule only when no fetch is running and EnablePaymentSchedule is on. Neither Task.Run
        /// is awaited, so callers do not wait for either job.
        /// </summary>
        private async void LoadScheduledInstallment()
        {
            Task.Run(async () =>
            {
                await ShowNotificationCard();
                // Read from session state for the current term before RefreshPaymentCard runs,
                // because that method reads AmountDue from it.
                AutoPayBillingDetails = await _stateManagerContainer.Session.GetAsync<BillingDetailsModel>(
                    StateKey.BillingDetails(PolicyTerm.CurrentTerm));
                await RefreshPaymentCard();
            });


            // Skips the fetch while an earlier load is still running. The flag is set before the
            // load starts, so a second call made right after this one returns here.
            if (IsLoadingInstallments)
            {
                return;
            }

            if (!await FeatureManager.IsEnabledAsync("EnablePaymentSchedule"))
            {
                return;
            }

            IsLoadingInstallments = true;
            Task.Run(async () =>
            {
                try
                {
                    // Reloads the default policy before reading the schedule, replacing the Policy
                    // property from this background task.
                    Policy = await _serviceOrchestrator.GetDefaultPolicyAsync();
                    var paymentSchedule = await GetPaymentScheduleAsync();

                    // A null or empty schedule leaves both ScheduledInstallmentItems and
                    // IsPaymentScheduleAvailable unchanged.
                    if (paymentSchedule?.Count > 0)
                    {
                        ScheduledInstallmentItems = paymentSchedule;
                        IsPaymentScheduleAvailable = true;
                    }
                }
                catch
                {
                }
                finally
                {
                    // Always cleared, even when the fetch throws, so the next call can fetch
                    // again.
                    IsLoadingInstallments = false;
                }
            });
        }

        /// <summary>
        /// Example: FirstTimeLoggedIn true with first name N gives Hello, N, and false gives
        /// Welcome back, N. A null first name interpolates as empty text, leaving Hello, with
        /// nothing after it.
        /// </summary>
        private async Task SetWelcomeMessage()
        {
            var firstTimeLoggedIn =
                await _stateManagerContainer.Local.GetAsync<bool>("FirstTimeLoggedIn");
            var firstName = Policy?.ContactInformation?.FirstName;

            WelcomeMessage = firstTimeLoggedIn
                ? $"Hello, {firstName}"
                : $"Welcome back, {firstName}";
        }

        /// <summary>
        /// Always yields a one-item collection holding CurrentTerm, even when CurrentTerm is null;
        /// it never awaits, so it completes synchronously.
        /// </summary>
        private async Task GetPolicies()
        {
            ObservableCollection<PolicyModel> policies = new ObservableCollection<PolicyModel>();
            policies.Add(CurrentTerm);
            MyPolicies = policies;
        }


        /// <summary>
        /// Runs the history fetch on a thread-pool thread and rebuilds RecentPaymentsModel only
        /// when the response is successful and Policy is set. Any exception, including one from a
        /// null response, is logged and the previous list model stays.
        /// </summary>
        private async Task GetPayments()
        {
            try
            {
                await Task.Run(async () =>
                {
                    ListResponse<HistoricPaymentModel> historyData = null;
                    historyData = await _networkCache.GetPaymentHistoryAsync(Policy?.PolicyNumber);

                    if (historyData.Successful && Policy != null)
                    {
                        // Each item's tap goes through PolicyDetailCommand, which the constructor
                        // creates before any call to this method can run.
                        RecentPaymentsModel =
                            new RecentPaymentsListViewModel(Policy, true)
                                { Command = PolicyDetailCommand };
                        RecentPaymentsModel.GetCurrentPaymentHistoryData(historyData.Items.ToList());
                    }
                });
            }
            catch (Exception exc)
            {
                LoggingService.LogException(exc);
            }
        }

        /// <summary>
        /// Logs the tap and pushes PolicyDetailsViewModel with the tapped policy as its navigation
        /// data.
        /// </summary>
        private async Task ExecutePolicyDetailCommandAsync(PolicyModel policy)
        {
            LoggingService.LogEvent(LogEventNames.Policies_Home_Click);
            await _navigationService.PushViewModel<PolicyDetailsViewModel>(policy);
        }

        /// <summary>
        /// Both branches log the same event first; only the page pushed differs.
        /// </summary>
        private async Task ExecuteViewAllPaymentsCommandAsync()
        {
            LoggingService.LogEvent(LogEventNames.Home_View_All_Payments);

            if (await _featureManager.IsEnabledAsync("EnableAutomaticPayments"))
            {
                await _navigationService.PushViewModel<AutomaticPaymentsViewModel>();
            }
            else
            {
                await _navigationService.PushViewModel<PaymentsViewModel>();
            }
        }

        /// <summary>
        /// With RoadsideDay2 on, a service already in progress ends the tap here with no page
        /// pushed by this method; otherwise the safe-location page opens. With the flag off
        /// RoadSideViewModel opens.
        /// </summary>
        private async Task ExecuteRoadSideCommandAsync()
        {
            LoggingService.LogEvent(LogEventNames.Home_Roadside_Click);

            if (await _featureManager.IsEnabledAsync("RoadsideDay2"))
            {
                if (await this.IsRoadSideServiceInProgressAsync())
                {
                    return;
                }
                
                await _navigationService.PushViewModel<RoadSideSafeLocationPageViewModel>();
            }
            else
            {
                await _navigationService.PushViewModel<RoadSideViewModel>();
            }
        }

        private async Task ExecuteClaimsCommandAsync()
        {
            LoggingService.LogEvent(LogEventNames.Home_Claims_Clicks);
            await _navigationService.PushViewModel<ClaimsViewModel>();
        }

        /// <summary>
        /// The log event depends on ReinstatementIsEligible: eligible logs
        /// Home_Pay_Now_Recent_Payments, otherwise Home_Reinstate_Now. Both then pass current and
        /// renewal terms, their billing details and renewal availability to the payment flow
        /// service.
        /// </summary>
        private async Task ExecutePayNowCommand()
        {
            if (ReinstatementIsEligible)
            {
                LoggingService.LogEvent(LogEventNames.Home_Pay_Now_Recent_Payments);
            }
            else
            {
                LoggingService.LogEvent(LogEventNames.Home_Reinstate_Now);
            }
            await _paymentFlowService.ExecutePaymentFlow(ReinstatementDetails, CurrentTerm, RenewalTerm,
                BillingDetails, RenewalBillingDetails, IsRenewalAvailable);
        }

        /// <summary>
        /// Hides the big red button first. An eligible policy goes straight into the pay-now flow;
        /// otherwise the browser opens the reinstatement card URL, or the requote URL when the
        /// policy is cancelled and both bridge calls report requote eligibility.
        /// </summary>
        private async Task ExecuteRestartPolicyCommandAsync()
        {
            BigRedButtonIsVisible = false;

            if (ReinstatementIsEligible)
            {
                await ExecutePayNowCommand();
                return;
            }

            var redirectUrl = _endpoints.ReinstatementCardURL;
            if (await IsRequoteEligibleAsync())
            {
                var requoteBridge = await GetRequoteBridgeAsync();
                if (requoteBridge?.Value?.IsRequoteEligible == true)
                {
                    redirectUrl = requoteBridge.Value.ReQuoteRedirectURL;
                }
            }

            // The chosen URL must be absolute, since new Uri(string) throws for a relative or null
            // value; session tracking ends just before the system browser opens.
            var redirectUri = new Uri(redirectUrl);
            App.SessionMgr.EndTrackSession();
            await Browser.Default.OpenAsync(redirectUri, BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// isPageCheck: true is passed to the shared check; a false result ends the tap before the
        /// click is logged.
        /// </summary>
        private async Task ExecuteIDCardCommand()
        {
            if (!await IsIdCardAllowed(CurrentTerm, isPageCheck: true))
            {
                return;
            }
            LoggingService.LogEvent(LogEventNames.Home_ID_Card_Click);

            // Base policy ID Card
            await _idCardSvc.HandleIDCardClick(CurrentTerm);
        }
        
        /// <summary>
        /// The result of PlacePhoneCall is discarded here, so a device that cannot dial gets no
        /// feedback.
        /// </summary>
        private void CallInsuranceCompany()
        {
            _essentialsWrapper.PlacePhoneCall(App.Settings.CompanyPhone);
        }

        /// <summary>
        /// Only cancelled policies call the bridge; otherwise null, which
        /// ExecuteRestartPolicyCommandAsync treats as not eligible.
        /// </summary>
        private async Task<ValueResponse<RequoteURLResponse>> GetRequoteBridgeAsync()
        {
            if (Policy?.Flags?.IsCancelled == true)
            {
                return await _bridgeService.GetRequoteBridge(CurrentTerm, _clientInfo.ViperAutoBaseAddress, AuthUser);
            }

            return null;
        }

        /// <summary>
        /// Returns false without a bridge call unless the policy is cancelled.
        /// </summary>
        private async Task<bool> IsRequoteEligibleAsync()
        {
            if (Policy?.Flags?.IsCancelled == true)
            {
                var response = await _bridgeService.IsRequoteEligible(CurrentTerm, _clientInfo.ViperAutoBaseAddress, AuthUser);
                return response.Value;
            }

            return false;
        }

        /// <summary>
        /// Shows the signing prompt at most once per App.ShouldCheckESign cycle: it needs the
        /// global flag still set and a URL found by Init, clears the flag, and opens the e-sign
        /// page only when the user accepts. The prompt cannot be closed by tapping outside it.
        /// </summary>
        private async Task CheckESignStatus()
        {
            if (!App.ShouldCheckESign || string.IsNullOrEmpty(_esignURL))
            {
                return;
            }

            // Reset flag so only when returning from E-Signing we need to check
            App.ShouldCheckESign = false;

            // On iOS any open popup is hidden and the method waits 500 milliseconds before showing
            // the prompt.
            if (App.isiOS)
            {
                HidePopup();
                await Task.Delay(500);
            }

            await _popUpHelper.ShowPopup(new PopUpConfigModel
            {
                Title = string.Empty,
                Description = AppSettings.AdaWarningSigningRequest,
                DescriptionTextType = Microsoft.Maui.TextType.Text,
                ButtonMode = Constants.PopUpButtonMode.OneButton,
                AcceptButtonTitle = AppResources.AdaWarningSigningRequestButton,
                AcceptAction = async () =>
                {
                    _popupHelper.HidePopup();
                    await _essentials.OpenEsign(_esignURL);
                    // After the signing page is opened, the menu is marked for reset.
                    App.ShouldResetMenu = true;
                },
                AllowBackgroundTapToClose = false
            });
        }

        /// <summary>
        /// Returns the signing URL only when checking is on, the policy has an id and the status
        /// response is successful, marked required and carries a non-empty URL; every other case,
        /// including a null response, returns an empty string, which makes CheckESignStatus return
        /// without a prompt.
        /// </summary>
        private async Task<string> GetEsignURL()
        {
            if (!App.ShouldCheckESign || Policy?.PolicyId is null)
            {
                return string.Empty;
            }

            var responseEsignStatus = await GetESignStatusAsync(Policy.PolicyId);

            if (
                responseEsignStatus is {Value: not null} &&
                responseEsignStatus.Successful &&
                responseEsignStatus.Value.Required &&
                !string.IsNullOrEmpty(responseEsignStatus.Value.Url))
            {
                return responseEsignStatus.Value.Url;
            }

            return string.Empty;
        }
    }
}
