// Stand-in for the maker's shared library (not served): payment submission.
using SyleVel.D2CPlatform.Models.BusinessEntity;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Payments.Apply;

public interface IPaymentService
{
    Task<ValueResponse<string>> SubmitPaymentAsync(PaymentModel payment);
}
