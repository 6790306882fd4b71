// Stand-in for the maker's shared library (not served): autopay enrolment.
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Payments.AutoPay;

public interface IAutoPayService
{
    Task<GenericResponse> EnrollAsync(PolicyModel policy, PaymentMethodModel method);

    Task<GenericResponse> RemoveAsync(PolicyModel policy);
}
