/*
 * Reads the submission status from the session entry "PaymentProcessed" and picks one of three
 * messages; Done returns to the dashboard.
 */
using System.Reactive;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;

/// <summary>
/// Shows the outcome stored under Session "PaymentProcessed"; NavModel.Data carries the
/// confirmation number, or the refusal message when the payment failed.
/// </summary>
public class PaymentSubmissionConfirmationViewModel : BaseViewModel
{
    [Reactive] public string Message { get; set; }
    [Reactive] public string Detail { get; set; }

    public ReactiveCommand<Unit, Unit> DoneCommand { get; }

    public PaymentSubmissionConfirmationViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c) : base(l, essentials, p, n, m, c)
    {
        Title = "Payment";
        DoneCommand = ReactiveCommand.CreateFromTask(() => _navigationService.NavigateToDashboard());
    }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        Title = string.IsNullOrWhiteSpace(initData?.Title) ? Title : initData.Title;
        var status = await _stateManagerContainer.Session.GetAsync<PaymentSubmissionStatusModel>("PaymentProcessed");
        var paid = status?.IsPaymentSubmissionSuccessful == true;
        // Failure, including a missing status, is checked first; a successful reinstatement then
        // gets its own wording.
        Message = !paid ? "Your payment could not be processed."
            : status.IsReinstatement ? "Your reinstatement payment was received."
            : "Your payment was received.";
        // On success, Data is formatted into the text whatever its type. On failure it is shown
        // only if it is a string; otherwise Detail is null.
        Detail = paid ? $"Confirmation number: {initData?.Data}" : initData?.Data as string;
    }
}
