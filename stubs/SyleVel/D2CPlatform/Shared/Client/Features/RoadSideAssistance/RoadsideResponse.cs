// Stand-in for the maker's shared library (not served): the roadside web page of a policy.
namespace SyleVel.D2CPlatform.Shared.Client.Features.RoadSideAssistance;

public class RoadsideResponse
{
    public string ARSUrl { get; set; }
}
