// Stand-in for the maker's shared library (not served): what a payment amount covers.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Payments.Apply;

public enum PaymentAmountType
{
    Current,
    CurrentAndRenewal,
    Other
}
