/*
 * Holds the policy data the policy screens share and fills it in Init. Init runs the base Init,
 * then reads the user from the session and loads the default policy; without a policy it stops
 * there. Otherwise it picks the current and renewal terms, writes both terms' billing to the
 * session, and fetches the reinstatement details and e-signature status. It sets the billing
 * properties and then sends PolicyBaseUpdated. The other public methods are helpers that derived
 * screens call when they need them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Factories;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.Views.ContentViews.Models;
using SyleVel.D2CPlatform.Models.Enums;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.Documents;
using SyleVel.D2CPlatform.Shared.Client.Features.ESignature.Status;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Schedule;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.RoadSideAssistance;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels
{
    /// <summary>
    /// Base of the screens about the signed-in user's policy. Init loads the default policy, its
    /// current and renewal terms, their billing, the reinstatement details and the e-signature status.
    /// </summary>
    public abstract class PolicyBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// Of these protected services, only _essentialsWrapper comes from a constructor argument;
        /// the constructor resolves the others through Service&lt;T&gt;().
        /// </summary>
        protected readonly IFeatureChecker _featureManager;
        protected readonly IEssentialsWrapper _essentialsWrapper;
        protected readonly INotificationService _notificationService;
        protected readonly INetworkCache _networkCache;
        protected readonly IServiceOrchestrator _serviceOrchestrator;
        private readonly IDCardService _idCardService;
        /// <summary>
        /// Backing fields for properties that use RaiseAndSetIfChanged, which raises a change
        /// notification only when the new value differs from the stored one.
        /// </summary>
        private PolicyModel _policy;
        private BillingDetailsModel _billingDetails;
        private BillingDetailsModel _renewalBillingDetails;
        private ReinstatementDetailsModel _reinstatementDetails;
        private ESignatureStatusModel _eSignatureStatus;

        public PolicyBaseViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p,
            INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc)
            : base(l, essentials, p, n, m, c)
        {
            _essentialsWrapper = essentials;
            _idCardService = idc;
            _featureManager = Service<IFeatureChecker>();
            _notificationService = Service<INotificationService>();
            _networkCache = Service<INetworkCache>();
            _serviceOrchestrator = Service<IServiceOrchestrator>();
        }

        public PolicyModel Policy
        {
            get => _policy;
            set => this.RaiseAndSetIfChanged(ref _policy, value);
        }

        public BillingDetailsModel BillingDetails
        {
            get => _billingDetails;
            set => this.RaiseAndSetIfChanged(ref _billingDetails, value);
        }

        public BillingDetailsModel RenewalBillingDetails
        {
            get => _renewalBillingDetails;
            set => this.RaiseAndSetIfChanged(ref _renewalBillingDetails, value);
        }

        public ReinstatementDetailsModel ReinstatementDetails
        {
            get => _reinstatementDetails;
            set => this.RaiseAndSetIfChanged(ref _reinstatementDetails, value);
        }

        public ESignatureStatusModel ESignatureStatus
        {
            get => _eSignatureStatus;
            set => this.RaiseAndSetIfChanged(ref _eSignatureStatus, value);
        }

        /// <summary>
        /// ReactiveUI.Fody weaves change notification into the [Reactive] properties; only this
        /// class can set the term properties and IsRenewalAvailable.
        /// </summary>
        [Reactive] public PolicyModel CurrentTerm { get; private set; }
        [Reactive] public PolicyModel RenewalTerm { get; private set; }
        [Reactive] public bool IsRenewalAvailable { get; private set; }
        [Reactive] public List<CoverageModel> AdditionalCoverages { get; set; }
        [Reactive] public NotificationCardModel NotificationCard { get; set; }
        [Reactive] public bool NotificationCardIsVisible { get; set; }
        [Reactive] public bool IsSingleIDCardPDF { get; private set; }
        /// <summary>
        /// Read from the session key "User" in Init; it is a plain property, so bindings are not
        /// told when it changes.
        /// </summary>
        public AuthenticatedUserModel AuthUser { get; private set; }
        /// <summary>
        /// False when no details are loaded, and when IsEligible is anything other than true.
        /// </summary>
        public bool ReinstatementIsEligible => ReinstatementDetails?.IsEligible == true;
        public IFeatureChecker FeatureManager => _featureManager;

        /// <summary>
        /// When there is no default policy, Init returns early and sends no PolicyBaseUpdated;
        /// terms, billing, reinstatement and e-signature keep their earlier values.
        /// </summary>
        public override async Task Init(NavModel initData)
        {
            await base.Init(initData);
            AuthUser = await _stateManagerContainer.Session.GetAsync<AuthenticatedUserModel>("User");
            Policy = await _serviceOrchestrator.GetDefaultPolicyAsync();
            if (Policy is null)
            {
                return;
            }

            // Terms of one policy share its root number; Term tells the current from the renewal.
            var terms = await PolicyHelpers.GetTermsAsync(Policy);
            // Example: terms [Current A, Renewal B] give CurrentTerm A, RenewalTerm B and
            // IsRenewalAvailable true. If no term is marked Current, the default policy itself is
            // used, so CurrentTerm is not null after this line.
            CurrentTerm = terms.FirstOrDefault(t => t.Term == PolicyTerm.Current) ?? Policy;
            RenewalTerm = terms.FirstOrDefault(t => t.Term == PolicyTerm.Renewal);
            IsRenewalAvailable = RenewalTerm is not null;

            // The payment screens read the billing of each term from the session.
            await _stateManagerContainer.Session.SetAsync(StateKey.BillingDetails(PolicyTerm.Current), CurrentTerm.BillingDetails);
            // Both keys are written whenever Init gets this far; the renewal key gets null when
            // there is no renewal term.
            await _stateManagerContainer.Session.SetAsync(StateKey.BillingDetails(PolicyTerm.Renewal), RenewalTerm?.BillingDetails);

            // Looked up by the default policy's number. A null response leaves
            // ReinstatementDetails null, which makes ReinstatementIsEligible false.
            ReinstatementDetails = (await Service<IReinstatementDetailsService>().GetAsync(Policy.PolicyNumber))?.Value;
            ESignatureStatus = (await GetESignStatusAsync(Policy.PolicyId)).Value;
            // Taken from the terms chosen above; RenewalBillingDetails is null when there is no
            // renewal term.
            RenewalBillingDetails = RenewalTerm?.BillingDetails;
            BillingDetails = CurrentTerm.BillingDetails;

            // Sent last, after every session write and property set has completed, so handlers run
            // only after this load's data is in place.
            WeakReferenceMessenger.Default.Send(new PolicyBaseUpdated("EventUpdatePaymentData"));
        }

        /// <summary>
        /// Puts the payment card on the dashboard; it stays hidden when nothing is due or the policy
        /// shows as paid in full.
        /// </summary>
        public async Task ShowNotificationCard()
        {
            // If Build returns null, the card is null and the next line hides it.
            NotificationCard = (await NotificationCardFactory.Build(NotificationType.PaymentDue))?.GetCard();
            // Example: Title "$25.00" with Flags null shows the card, while Title "$0.00" or
            // ShowAsPaidInFull true hides it. A null Policy or null Flags counts as not paid in
            // full.
            NotificationCardIsVisible = NotificationCard is not null && NotificationCard.Title != "$0.00"
                && Policy?.Flags?.ShowAsPaidInFull != true;
        }

        public async Task<List<ScheduledInstallmentModel>> GetPaymentScheduleAsync()
        {
            // Passes a null policy number when Policy is not loaded, and returns null when the
            // service gives no result.
            return (await Service<IPaymentScheduleService>().GetPaymentScheduleAsync(Policy?.PolicyNumber))?.Items;
        }

        public async Task<bool> IsRoadSideServiceInProgressAsync()
        {
            // A null response or a null item list makes the lifted comparison false; two open
            // requests give true and none give false.
            return (await Service<IRoadSideService>().GetOpenRequestsAsync())?.Items?.Count > 0;
        }

        /// <summary>
        /// Whether the term has an ID card; a page that checks (isPageCheck) handles a denial itself.
        /// </summary>
        public Task<bool> IsIdCardAllowed(PolicyModel term, bool isPageCheck = false)
        {
            // Wraps a synchronous check from the injected ID card service in a completed task.
            return Task.FromResult(_idCardService.PolicyAllowsIDCard(term));
        }

        /// <summary>
        /// A term with at most one vehicle has its ID card in a single PDF.
        /// </summary>
        public void DetectIsSingleIDCardPDF(PolicyModel term)
        {
            // A null term or vehicle list counts as zero vehicles, which gives true; two vehicles
            // give false.
            IsSingleIDCardPDF = (term?.Vehicles?.Count ?? 0) <= 1;
        }

        /// <summary>
        /// Downloads the term's ID card PDF into the app folder, so the card is kept on the phone.
        /// </summary>
        public async Task StartIDCardDownLoad(PolicyModel term)
        {
            // Resolves the documents service on each call and passes it, together with the term,
            // to IDCardServiceImpl.
            await IDCardServiceImpl.DownloadIdCard(Service<IDocumentsService>(), term);
        }
    }
}
