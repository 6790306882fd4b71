/*
 * Picks which payment page to open for a policy. A cancelled policy that still owes money goes to
 * the reinstatement page. Otherwise a current term with an amount due goes to the amount chooser
 * with the current policy. In every other case the amount chooser gets either the renewal or the
 * current policy and billing, depending on isRenewalAvailable.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Models;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Reinstatement;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using SyleVel.D2CPlatform.Maui;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments.PaymentService;

public class PaymentFlowService : IPaymentFlowService
{
    public readonly INavigationService _navigationService;
    public PaymentFlowService(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    /// <summary>
    /// All checks are null-tolerant. For example, a cancelled policy with AmountDueToReinstate 0
    /// and OutstandingBalance 50 still takes the reinstatement branch, while one with both at 0
    /// falls through to the billing checks.
    /// </summary>
    public async Task ExecutePaymentFlow(ReinstatementDetailsModel reinstatementDetails, PolicyModel policy, PolicyModel? renewalPolicy, BillingDetailsModel? billingDetails, BillingDetailsModel? renewalDetails, bool isRenewalAvailable)
    {
        // Check if policy is cancelled and reinstatement details exist
        if (policy?.Flags?.IsCancelled == true && reinstatementDetails != null && (reinstatementDetails.AmountDueToReinstate > 0 || reinstatementDetails.OutstandingBalance > 0))
        {
            // Only a title is passed. It depends on eligibility: eligible policies get "Reinstate
            // Policy", others "Make A Payment".
            await _navigationService.PushViewModel<ReinstatementViewModel>(new NavModel
            {
                Title = reinstatementDetails.IsEligible ? "Reinstate Policy" : "Make A Payment"
            }, false);
        }
        else if (billingDetails?.HasAmountDue == true)
        {
             // The current term takes priority over a renewal whenever HasAmountDue is true.
             await _navigationService.PushViewModel<ChoosePaymentAmountViewModel>(new NavModel
             {
                 Policy = policy,
                 BillingDetails = billingDetails
             });
        }
        else
        {
            // With nothing due on the current term, or no current billing details, the renewal
            // policy and its billing are shown when isRenewalAvailable is true.
            await _navigationService.PushViewModel<ChoosePaymentAmountViewModel>(new NavModel
            {
                Policy = isRenewalAvailable ? renewalPolicy : policy,
                BillingDetails = isRenewalAvailable ? renewalDetails : billingDetails
            });
        }
    }
}
