/*
 * Base of the payment screens: it keeps the pop-up helper and resolves the payment-methods service
 * once, at construction, for its subclasses.
 */
using ReactiveUI.Fody.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments
{
    /// <summary>
    /// Base of the payment flow screens; CurrentPolicy is the policy being paid.
    /// </summary>
    public abstract class PaymentBaseViewModel : PolicyBaseViewModel
    {
        protected readonly IPopUpHelper _popUpHelper;
        protected readonly IPaymentMethodsService _paymentMethodsService;

        public PaymentBaseViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p,
            INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc)
            : base(l, essentials, p, n, m, c, idc)
        {
            _popUpHelper = p;
            // Resolved in the constructor, so subclasses can use it from Init onward.
            _paymentMethodsService = Service<IPaymentMethodsService>();
        }

        /// <summary>
        /// Set by subclasses in Init and null until then.
        /// </summary>
        [Reactive] public PolicyModel CurrentPolicy { get; set; }
    }
}
