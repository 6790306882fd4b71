using Microsoft.Extensions.DependencyInjection;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments.PaymentService;
using SyleVel.D2CPlatform.Models.Enums;

namespace SyleVel.D2CPlatform.MobileApps.Core.Views.ContentViews.Models;

/// <summary>
/// The dashboard's payment card: Title is the amount due ("$0.00" when nothing is due), the
/// button starts the payment flow.
/// </summary>
public class PaymentNotificationCard : NotificationCardModel
{
    public PaymentNotificationCard()
    {
        CardType = NotificationType.PaymentDue;
        IsButtonVisible = true;
    }

    /// <summary>
    /// Fills the card from the signed-in user's default policy. False when no card applies: no
    /// policy or billing, a policy shown as paid in full, or a reinstatement the policy is not eligible for.
    /// </summary>
    internal async Task<bool> LoadAsync()
    {
        var policy = await App.Services.GetService<IServiceOrchestrator>().GetDefaultPolicyAsync();
        var terms = await PolicyHelpers.GetTermsAsync(policy);
        var current = terms.FirstOrDefault(t => t.Term == PolicyTerm.Current) ?? policy;
        var renewal = terms.FirstOrDefault(t => t.Term == PolicyTerm.Renewal);
        if (current is null || current.Flags?.ShowAsPaidInFull == true)
        {
            return false;
        }

        var reinstatement = (await _reinstatementDetailsService.GetAsync(current.PolicyNumber))?.Value;
        if (reinstatement is { IsEligible: false })
        {
            return false;
        }

        if (reinstatement?.AmountDueToReinstate > 0)
        {
            Title = reinstatement.AmountDueToReinstate.ToString("C2");
            SubHeader = "Amount due to reinstate";
            Description = "Make a payment to reinstate your policy.";
            ButtonTitle = "Reinstate Now";
        }
        else if (current.BillingDetails is { } billing)
        {
            Title = (billing.AmountDue ?? 0).ToString("C2");
            SubHeader = "Payment due";
            Description = billing.AmountDueDate is { } due ? $"Due {due:MM/dd/yyyy}" : string.Empty;
            ButtonTitle = "Pay Now";
        }
        else
        {
            return false;
        }

        ButtonAction = async () => await App.Services.GetService<IPaymentFlowService>().ExecutePaymentFlow(
            reinstatement, current, renewal, current.BillingDetails, renewal?.BillingDetails, renewal is not null);
        return true;
    }
}
