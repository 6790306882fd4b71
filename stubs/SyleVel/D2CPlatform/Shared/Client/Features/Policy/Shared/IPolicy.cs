// Stand-in for the maker's shared library (not served): a policy.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

public interface IPolicy
{
    string SubProduct { get; }
    AgentDetailsModel AgentDetails { get; }
    string PolicyNumber { get; }
    int? FirmId { get; }

    PolicyModel AsPolicy();
}
