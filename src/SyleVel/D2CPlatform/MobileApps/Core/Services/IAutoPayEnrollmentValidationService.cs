using System.Threading.Tasks;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    public interface IAutoPayEnrollmentValidationService
    {
        /// <summary>
        /// Checks whether autopay enrollment is allowed and starts it.
        /// </summary>
        Task CheckAndEnrollInAutoPay(bool hasOutstandingBalance, BillingDetailsModel billingDetails);
    }
}
