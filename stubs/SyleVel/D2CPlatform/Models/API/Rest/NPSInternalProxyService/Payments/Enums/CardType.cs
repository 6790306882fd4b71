// Stand-in for the maker's shared library (not served): card brands.
namespace SyleVel.D2CPlatform.Models.API.Rest.NPSInternalProxyService.Payments.Enums;

public enum CardType
{
    Visa,
    MasterCard,
    AmericanExpress,
    Discover
}
