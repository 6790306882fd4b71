/*
 * Records whether a payment was submitted successfully and whether it was a reinstatement.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;

public class PaymentSubmissionStatusModel
{
    public bool IsReinstatement { get; set; }
    public bool IsPaymentSubmissionSuccessful { get; set; }
}
