// Stand-in for the maker's shared library (not served): what reinstating a cancelled policy takes.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.ReinstatementDetails;

public class ReinstatementDetailsModel
{
    public decimal AmountDueToReinstate { get; set; }
    public decimal OutstandingBalance { get; set; }
    public bool IsEligible { get; set; }
}
