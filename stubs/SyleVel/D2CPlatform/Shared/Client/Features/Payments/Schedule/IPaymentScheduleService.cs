// Stand-in for the maker's shared library (not served): payment schedules.
using SyleVel.D2CPlatform.Models.BusinessEntity;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Payments.Schedule;

public interface IPaymentScheduleService
{
    Task<ListResponse<ScheduledInstallmentModel>> GetPaymentScheduleAsync(string policyNumber);
}
