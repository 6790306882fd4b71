// Stand-in for the insurer's servers: payment history, schedules, saved payment methods and autopay.
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.AutoPay;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.History;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Schedule;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace Stubs;

internal sealed class PaymentHistoryService : IPaymentHistoryService
{
    public Task<ListResponse<HistoricPaymentModel>> GetPaymentHistoryAsync(string policyNumber) =>
        Backend.Current.Policy(policyNumber) is { } policy
            ? Reply.List(Backend.Copy(policy.PaymentHistory))
            : Reply.Fail<ListResponse<HistoricPaymentModel>>($"No policy {policyNumber}.");
}

internal sealed class PaymentScheduleService : IPaymentScheduleService
{
    public Task<ListResponse<ScheduledInstallmentModel>> GetPaymentScheduleAsync(string policyNumber) =>
        Backend.Current.Policy(policyNumber) is { } policy
            ? Reply.List(Backend.Copy(policy.PaymentSchedule))
            : Reply.Fail<ListResponse<ScheduledInstallmentModel>>($"No policy {policyNumber}.");
}

internal sealed class PaymentMethodsService : IPaymentMethodsService
{
    public Task<ListResponse<PaymentMethodModel>> GetSavedPaymentMethodsAsync(string rootPolicyNumber) =>
        Backend.Current.Policy(rootPolicyNumber) is { } policy
            ? Reply.List(Backend.Copy(policy.PaymentMethods))
            : Reply.Fail<ListResponse<PaymentMethodModel>>($"No policy {rootPolicyNumber}.");

    public Task<GenericResponse> DeleteSavedPaymentMethodAsync(PolicyModel policy, PaymentMethodModel method)
    {
        var data = Backend.Current.Policy(policy?.PolicyNumber);
        if (data == null)
        {
            return Reply.Fail<GenericResponse>($"No policy {policy?.PolicyNumber}.");
        }

        lock (data)
        {
            return data.PaymentMethods.Remove(method) ? Reply.Done() : Reply.Fail<GenericResponse>("The payment method is not saved.");
        }
    }

    public Task<ValueResponse<PaymentMethodModel>> AddPaymentMethodAsync(PolicyModel policy, PaymentMethodModel method)
    {
        var data = Backend.Current.Policy(policy?.PolicyNumber);
        if (data == null)
        {
            return Reply.Fail<ValueResponse<PaymentMethodModel>>($"No policy {policy?.PolicyNumber}.");
        }

        var saved = Backend.Copy(method);
        saved.Id = Guid.NewGuid().ToString("N");
        saved.IsExpired = saved.ExpirationDate.HasValue ? saved.ExpirationDate < DateTime.Today : null;
        lock (data)
        {
            if (saved.SetAsDefault)
            {
                data.PaymentMethods.ForEach(m => m.SetAsDefault = false);
            }

            data.PaymentMethods.Add(saved);
        }

        return Reply.Value(Backend.Copy(saved));
    }
}

internal sealed class AutoPayService : IAutoPayService
{
    public Task<GenericResponse> EnrollAsync(PolicyModel policy, PaymentMethodModel method) =>
        Set(policy, true, method?.Type == "bank" ? "EFTCheckingSavings" : "EFTCreditCard", method);

    public Task<GenericResponse> RemoveAsync(PolicyModel policy) => Set(policy, false, null, null);

    private static Task<GenericResponse> Set(PolicyModel policy, bool enrolled, string paymentMethod, PaymentMethodModel method)
    {
        var data = Backend.Current.Policy(policy?.PolicyNumber);
        if (data == null)
        {
            return Reply.Fail<GenericResponse>($"No policy {policy?.PolicyNumber}.");
        }

        lock (data)
        {
            foreach (var term in data.Terms)
            {
                term.Flags.IsEnrolledInAutoPay = enrolled;
                term.BillingDetails.PaymentMethod = paymentMethod ?? data.ManualPaymentMethod;
                term.BillingDetails.AutoPayMethod = Backend.Copy(method);
            }
        }

        return Reply.Done();
    }
}
