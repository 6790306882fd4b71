// Stand-in for the maker's shared library (not served): a past payment.
using SyleVel.D2CPlatform.Models.BusinessEntity.Payments;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Payments.History;

public class HistoricPaymentModel
{
    public DateTime? PaymentDate { get; set; }
    public decimal PaymentAmount { get; set; }
    public string PaymentMethod { get; set; }
    public string PolicyType { get; set; }

    public PaymentHistoryInfo ToBusinessEntity() => new() { PaymentDate = PaymentDate, PaymentAmount = PaymentAmount, PaymentMethod = PaymentMethod, PolicyType = PolicyType };
}
