/*
 * Decides whether autopay enrollment may start, and either shows a one-button notice or pushes the
 * automatic payments screen. The checks run in a fixed order. The outstanding balance comes first
 * and needs no service call. Then the default policy is loaded, followed by its saved payment
 * methods, looked up by root policy number. Each refusal goes through Notify, whose OK button only
 * hides the popup.
 */
using System.Linq;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.MobileApps.Core.Constants;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Autopay enrollment: refused while a balance is outstanding or no saved payment method is valid,
    /// otherwise the setup screen opens to choose the method.
    /// </summary>
    public class AutoPayEnrollmentValidationService : IAutoPayEnrollmentValidationService
    {
        private readonly IServiceOrchestrator _serviceOrchestrator;
        private readonly IPaymentMethodsService _paymentMethodsService;
        private readonly IPopUpHelper _popUpHelper;
        private readonly INavigationService _navigationService;

        public AutoPayEnrollmentValidationService(IServiceOrchestrator serviceOrchestrator, IPaymentMethodsService paymentMethodsService,
            IPopUpHelper popUpHelper, INavigationService navigationService)
        {
            _serviceOrchestrator = serviceOrchestrator;
            _paymentMethodsService = paymentMethodsService;
            _popUpHelper = popUpHelper;
            _navigationService = navigationService;
        }

        public async Task CheckAndEnrollInAutoPay(bool hasOutstandingBalance, BillingDetailsModel billingDetails)
        {
            if (hasOutstandingBalance)
            {
                // billingDetails may be null, and then the amount part of the text is empty. C2
                // formats as currency with two decimals in the current culture, so 42.5 shows as
                // "$42.50" under en-US.
                await Notify("Outstanding Balance", $"Please pay your outstanding balance of {billingDetails?.MinimumAmountDue:C2} before enrolling in automatic payments.");
                return;
            }

            var policy = await _serviceOrchestrator.GetDefaultPolicyAsync();
            var methods = await _paymentMethodsService.GetSavedPaymentMethodsAsync(policy.GetRootPolicyNumber());
            // The check passes only when at least one method has IsExpired false or null. A null
            // result, null Items, an empty list, or a list where every method is expired all lead
            // to the notice. For example, methods with IsExpired true and null pass, because of
            // the null one.
            if (methods?.Items?.Any(m => m.IsExpired != true) != true)
            {
                await Notify("No Payment Method", "Please add a payment method before enrolling in automatic payments.");
                return;
            }

            // The policy travels in the NavModel, so the setup screen works on the same policy
            // whose methods were checked.
            await _navigationService.PushViewModel<ManageAutomaticPaymentsViewModel>(new NavModel { Policy = policy });
        }

        /// <summary>
        /// Shared one-button popup for both refusals. The OK action only hides it, so the caller
        /// stays on its current page.
        /// </summary>
        private Task Notify(string title, string description) => _popUpHelper.ShowPopup(new PopUpConfigModel
        {
            Title = title,
            Description = description,
            DescriptionTextType = Microsoft.Maui.TextType.Text,
            ButtonMode = PopUpButtonMode.OneButton,
            AcceptButtonTitle = AppResources.PageContentWordOK,
            AcceptAction = _popUpHelper.HidePopup
        });
    }
}
