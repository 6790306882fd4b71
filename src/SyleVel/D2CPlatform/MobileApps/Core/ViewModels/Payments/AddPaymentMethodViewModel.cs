/*
 * Validates a typed card number and MM/YY expiry, then saves only the derived card type, the last
 * four digits and a month-end expiry as the new default method of CurrentPolicy. It pops back on
 * success; validation and service failures both appear in the alert.
 */
using System.Globalization;
using System.Reactive;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Models.API.Rest.NPSInternalProxyService.Payments.Enums;
using SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;

/// <summary>
/// Adds a card to the policy's saved payment methods and goes back to the method list.
/// </summary>
public class AddPaymentMethodViewModel : PaymentBaseViewModel
{
    [Reactive] public string CardNumber { get; set; }
    /// <summary>MM/YY, e.g. "04/28".</summary>
    [Reactive] public string ExpirationDate { get; set; }

    public ReactiveCommand<Unit, Unit> AddCommand { get; }

    public AddPaymentMethodViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        Title = "Add Payment Method";
        AddCommand = ReactiveCommand.CreateFromTask(AddAsync);
    }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        Title = string.IsNullOrWhiteSpace(initData?.Title) ? Title : initData.Title;
        // Data must be a PolicyModel; anything else sets CurrentPolicy to null.
        CurrentPolicy = initData?.Data as PolicyModel;
    }

    private async Task AddAsync()
    {
        // Non-digits such as spaces and dashes are dropped, e.g. "4111 1111-1111 1111" gives 16
        // digits.
        var digits = new string((CardNumber ?? string.Empty).Where(char.IsDigit).ToArray());
        // The accepted length is 13 to 19 digits. The expiry must parse exactly, e.g. "4/28" fails
        // because MM needs two digits.
        if (digits.Length < 13 || digits.Length > 19
            || !DateTime.TryParseExact(ExpirationDate?.Trim(), "MM/yy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var month))
        {
            ShowAlert("Enter a card number and an expiration date as MM/YY.");
            return;
        }

        // Card type comes from the first digit and is null for any other digit. Expiry "04/28"
        // parses to 1 April 2028; adding a month and subtracting a day gives 30 April 2028.
        var response = await _paymentMethodsService.AddPaymentMethodAsync(CurrentPolicy, new PaymentMethodModel
        {
            Type = "card",
            CardType = digits[0] switch { '4' => CardType.Visa, '5' => CardType.MasterCard, '3' => CardType.AmericanExpress, '6' => CardType.Discover, _ => null },
            LastFour = digits[^4..],
            ExpirationDate = month.AddMonths(1).AddDays(-1),
            SetAsDefault = true
        });
        // On success the screen pops; on failure it stays and shows the alert.
        if (response?.Successful != true)
        {
            ShowAlert(response?.Messages?.FirstOrDefault() ?? "The payment method could not be added.");
            return;
        }

        await _navigationService.PopViewModel();
    }

    private void ShowAlert(string message)
    {
        AlertMessage = message;
        ShowAlertMessage = true;
    }
}
