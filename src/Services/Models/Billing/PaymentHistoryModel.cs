/*
 * Flat payment-history record filled from a business-entity payment for display.
 */
using SyleVel.D2CPlatform.Models.BusinessEntity.Payments;

namespace Services.Models.Billing;

public class PaymentHistoryModel
{
    public string PolicyType { get; set; }

    public decimal PaymentAmount { get; set; }

    public string PaymentMethod { get; set; }

    public DateTime? Date { get; set; }

    public string Name { get; set; } = string.Empty;

    public bool IsReinstatement { get; set; }

    /// <summary>
    /// Copies four fields only, so Name stays empty and IsReinstatement stays false until set
    /// afterwards. A null phi throws NullReferenceException on the first read.
    /// </summary>
    public static PaymentHistoryModel FromBusinessEntity(PaymentHistoryInfo phi)
    {
        return new PaymentHistoryModel
        {
            PolicyType = phi.PolicyType,
            PaymentAmount = phi.PaymentAmount,
            PaymentMethod = phi.PaymentMethod,
            Date = phi.PaymentDate
        };
    }
}
