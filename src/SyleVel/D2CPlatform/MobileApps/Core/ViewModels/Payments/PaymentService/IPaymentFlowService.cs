/*
 * Contract for running the payment flow from reinstatement details, the current and renewal
 * policies and their billing details.
 */
using System.Threading.Tasks;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments.PaymentService
{
    public interface IPaymentFlowService
    {
        /// <summary>
        /// isRenewalAvailable is passed separately from renewalPolicy and renewalDetails.
        /// </summary>
        Task ExecutePaymentFlow(ReinstatementDetailsModel reinstatementDetails, PolicyModel policy, PolicyModel renewalPolicy, BillingDetailsModel billingDetails, BillingDetailsModel renewalDetails, bool isRenewalAvailable);
    }
}
