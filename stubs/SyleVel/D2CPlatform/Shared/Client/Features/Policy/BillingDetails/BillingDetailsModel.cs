// Stand-in for the maker's shared library (not served): a policy term's billing details.
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;

public class BillingDetailsModel
{
    public decimal? AmountDue { get; set; }
    public decimal? MinimumAmountDue { get; set; }
    public bool HasAmountDue => AmountDue > 0;
    public DateTime? AmountDueDate { get; set; }
    public decimal? RemainingBalance { get; set; }
    public string PaymentMethod { get; set; }
    /// <summary>The saved payment method that automatic payments use; null when not enrolled.</summary>
    public PaymentMethodModel AutoPayMethod { get; set; }
}
