// Stand-in for the maker's shared library (not served): a roadside request's status.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Policies.Models;

public class ServiceStatusModel
{
    public string Time { get; set; }
}
