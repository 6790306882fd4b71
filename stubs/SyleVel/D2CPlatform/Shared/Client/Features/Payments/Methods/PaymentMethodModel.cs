// Stand-in for the maker's shared library (not served): a saved card or bank account.
using System.ComponentModel;
using SyleVel.D2CPlatform.Models.API.Rest.NPSInternalProxyService.Payments.Enums;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Payments.Methods;

public class PaymentMethodModel : INotifyPropertyChanged
{
    private bool setAsDefault;

    public event PropertyChangedEventHandler PropertyChanged;

    public string Id { get; set; }
    public string Type { get; set; }
    public CardType? CardType { get; set; }
    public string LastFour { get; set; }
    public string RoutingNumber { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public bool? IsExpired { get; set; }
    public bool SetAsDefault
    {
        get => setAsDefault;
        set
        {
            setAsDefault = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SetAsDefault)));
        }
    }

    public override bool Equals(object obj) => obj is PaymentMethodModel other && other.Id == Id;

    public override int GetHashCode() => Id?.GetHashCode() ?? 0;
}
