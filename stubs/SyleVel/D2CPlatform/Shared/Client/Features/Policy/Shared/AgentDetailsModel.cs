// Stand-in for the maker's shared library (not served): a policy's agent.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

public class AgentDetailsModel
{
    public string Name { get; set; }
    public string PhoneNumber { get; set; }
    public AddressModel Address { get; set; }
    public string EmailAddress { get; set; }
}
