/*
 * Works out one amount owed from the reinstatement details that the base Init loads. It passes
 * that amount as every due figure to the payment amount screen.
 */
using System.Reactive;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Reinstatement;

/// <summary>
/// Shows what a cancelled policy owes (the amount to reinstate it when eligible, otherwise the
/// outstanding balance) and continues to the payment amount screen with that amount due.
/// </summary>
public class ReinstatementViewModel : PolicyBaseViewModel
{
    private decimal? _amount;

    [Reactive] public string AmountText { get; set; }

    public ReactiveCommand<Unit, Unit> PayCommand { get; }

    public ReinstatementViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        // The lambda reads _amount, CurrentTerm and BillingDetails when the command runs, so it
        // uses the values Init set.
        PayCommand = ReactiveCommand.CreateFromTask(() => _navigationService.PushViewModel<ChoosePaymentAmountViewModel>(new NavModel
        {
            Policy = CurrentTerm,
            BillingDetails = new BillingDetailsModel
            {
                AmountDue = _amount,
                MinimumAmountDue = _amount,
                RemainingBalance = _amount,
                PaymentMethod = BillingDetails?.PaymentMethod
            }
        }));
    }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        Title = initData?.Title;
        var details = ReinstatementDetails;
        // Eligible with AmountDueToReinstate 120 gives 120; not eligible with OutstandingBalance
        // 80 gives 80; no details give null.
        _amount = details?.IsEligible == true ? details.AmountDueToReinstate : details?.OutstandingBalance;
        // Formats with the current culture's currency symbol and two decimals; a null amount
        // formats as an empty string.
        AmountText = string.Format("{0:C2}", _amount);
    }
}
