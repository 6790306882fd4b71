// Stand-in for the maker's shared library (not served): a payment being made.
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Payments.Apply;

public class PaymentModel
{
    public decimal Amount { get; set; }
    public int PolicyId { get; set; }
    public PaymentMethodModel Method { get; set; }
}
