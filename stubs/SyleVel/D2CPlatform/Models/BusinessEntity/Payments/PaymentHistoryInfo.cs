// Stand-in for the maker's shared library (not served): a billing record of a past payment.
namespace SyleVel.D2CPlatform.Models.BusinessEntity.Payments;

public class PaymentHistoryInfo
{
    public string PolicyType { get; set; }
    public decimal PaymentAmount { get; set; }
    public string PaymentMethod { get; set; }
    public DateTime? PaymentDate { get; set; }
}
