// Stand-in for the maker's shared library (not served): saved payment methods.
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;

public interface IPaymentMethodsService
{
    Task<ListResponse<PaymentMethodModel>> GetSavedPaymentMethodsAsync(string rootPolicyNumber);

    Task<GenericResponse> DeleteSavedPaymentMethodAsync(PolicyModel policy, PaymentMethodModel method);

    Task<ValueResponse<PaymentMethodModel>> AddPaymentMethodAsync(PolicyModel policy, PaymentMethodModel method);
}
