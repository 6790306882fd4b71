// Stand-in for the maker's shared library (not served): a payment amount and its rules.
using System.ComponentModel.DataAnnotations;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Payments.Apply;

public class PaymentAmountModel
{
    [Range(0.01, 99999.99, ErrorMessage = "Enter a payment amount between $0.01 and $99,999.99.")]
    public decimal Amount { get; set; }

    public PaymentAmountType Type { get; set; }

    public IEnumerable<ValidationResult> Validate()
    {
        var results = new List<ValidationResult>();
        Validator.TryValidateObject(this, new ValidationContext(this), results, true);
        return results;
    }
}
