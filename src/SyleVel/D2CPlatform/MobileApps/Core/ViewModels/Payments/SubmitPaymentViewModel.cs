/*
 * Init reads the pending payment from the session entry "PaymentState" and formats its amount and
 * method. Submit sends the payment, then records success and whether the policy was cancelled
 * under "PaymentProcessed". It then opens the confirmation screen with either the confirmation
 * value or the first error message. The confirmation screen reads that session entry, so the write
 * comes before the push.
 */
using System.Reactive;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Apply;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;

/// <summary>
/// Reviews the payment in Session "PaymentState", submits it to billing, stores the outcome under
/// "PaymentProcessed" and opens the confirmation screen.
/// </summary>
public class SubmitPaymentViewModel : PaymentBaseViewModel
{
    private PaymentModel _payment;

    [Reactive] public string AmountText { get; set; }
    [Reactive] public string PaymentMethodText { get; set; }
    [Reactive] public bool DisplayLessThanFullAmountWarning { get; set; }

    public ReactiveCommand<Unit, Unit> SubmitCommand { get; }

    public SubmitPaymentViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        Title = "Make A Payment";
        SubmitCommand = ReactiveCommand.CreateFromTask(SubmitAsync);
    }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        Title = string.IsNullOrWhiteSpace(initData?.Title) ? Title : initData.Title;
        CurrentPolicy = initData?.Policy as PolicyModel;
        // Only a boolean true under that key shows the warning; any other data type or value hides
        // it.
        DisplayLessThanFullAmountWarning = initData?.Data is Dictionary<string, object> data
            && data.TryGetValue("DisplayLessThanFullAmountWarning", out var warn) && warn is true;

        _payment = await _stateManagerContainer.Session.GetAsync<PaymentModel>("PaymentState");
        // Currency format follows the current culture, e.g. 125.5 shows as "$125.50" under en-US.
        AmountText = _payment?.Amount.ToString("C2");
        var method = _payment?.Method;
        // Only Type "card" gets card wording; any other type is described as a bank account.
        PaymentMethodText = method is null ? null
            : method.Type == "card" ? $"{method.CardType} ending in {method.LastFour}"
            : $"Bank account ending in {method.LastFour}";
    }

    private async Task SubmitAsync()
    {
        var response = await Service<IPaymentService>().SubmitPaymentAsync(_payment);
        var paid = response?.Successful == true;
        // A payment on a cancelled policy is recorded as a reinstatement.
        await _stateManagerContainer.Session.SetAsync("PaymentProcessed", new PaymentSubmissionStatusModel
        {
            IsReinstatement = CurrentPolicy?.Flags?.IsCancelled == true,
            IsPaymentSubmissionSuccessful = paid
        });
        // This screen's title carries over to the confirmation screen.
        await _navigationService.PushViewModel<PaymentSubmissionConfirmationViewModel>(new NavModel
        {
            Title = Title,
            Data = paid ? response.Value : response?.Messages?.FirstOrDefault()
        });
    }
}
