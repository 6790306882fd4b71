// Stand-in for the maker's shared library (not served): a driver on a policy.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

public class DriverModel
{
    public string FullName { get; set; }
}
