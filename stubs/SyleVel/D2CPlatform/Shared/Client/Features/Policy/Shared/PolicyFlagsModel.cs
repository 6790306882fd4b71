// Stand-in for the maker's shared library (not served): a policy's state flags.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

public class PolicyFlagsModel
{
    public bool IsCancelled { get; set; }
    public bool IsExpired { get; set; }
    public bool ShowAsPaidInFull { get; set; }
    public bool IsEnrolledInAutoPay { get; set; }
    public bool CanEnrollInAutoPay { get; set; }
    public bool CanChangeAutoPay { get; set; }
}
