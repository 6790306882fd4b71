// Stand-in for the insurer's billing server: refuses every payment as unpaid unless a test sets AcceptsPayments.
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Apply;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.History;

namespace Stubs;

public class BillingStandIn : IPaymentService
{
    public bool AcceptsPayments { get; set; }

    /// <summary>An accepted payment is added to the policy's history and lowers its amounts due; Value is the confirmation number.</summary>
    public Task<ValueResponse<string>> SubmitPaymentAsync(PaymentModel payment)
    {
        if (!AcceptsPayments)
        {
            return Reply.Fail<ValueResponse<string>>("The payment was not processed. Your bill remains unpaid.");
        }

        var backend = Backend.Current;
        var policy = backend.PolicyOfTerm(payment.PolicyId);
        if (policy == null)
        {
            return Reply.Fail<ValueResponse<string>>($"No policy with id {payment.PolicyId}.");
        }

        lock (policy)
        {
            var term = backend.Term(payment.PolicyId);
            var method = payment.Method;
            policy.PaymentHistory.Insert(0, new HistoricPaymentModel
            {
                PaymentDate = DateTime.Today,
                PaymentAmount = payment.Amount,
                PaymentMethod = method == null ? null : $"{(method.Type == "bank" ? "Bank account" : method.CardType?.ToString() ?? "Card")} ending {method.LastFour}",
                PolicyType = term.Product,
            });
            var billing = term.BillingDetails;
            billing.AmountDue = Math.Max(0, (billing.AmountDue ?? 0) - payment.Amount);
            billing.MinimumAmountDue = Math.Max(0, (billing.MinimumAmountDue ?? 0) - payment.Amount);
            billing.RemainingBalance = Math.Max(0, (billing.RemainingBalance ?? 0) - payment.Amount);
            return Reply.Value($"C{backend.Data.NextConfirmationNumber++}");
        }
    }
}
