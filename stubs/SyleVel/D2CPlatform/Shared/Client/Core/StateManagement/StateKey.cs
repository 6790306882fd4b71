// Stand-in for the maker's shared library (not served): state-store keys.
using SyleVel.D2CPlatform.Models.Enums;

namespace SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;

public static class StateKey
{
    public static string BillingDetails(PolicyTerm term) => $"BillingDetails.{term}";
}
