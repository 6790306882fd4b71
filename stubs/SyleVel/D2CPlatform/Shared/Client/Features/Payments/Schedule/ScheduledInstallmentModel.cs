// Stand-in for the maker's shared library (not served): a scheduled installment.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Payments.Schedule;

public class ScheduledInstallmentModel
{
    public DateTime InvoiceDate { get; set; }
    public decimal InvoiceAmount { get; set; }
}
