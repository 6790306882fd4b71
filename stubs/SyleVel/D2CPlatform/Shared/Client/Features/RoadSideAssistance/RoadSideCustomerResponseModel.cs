// Stand-in for the maker's shared library (not served): a submitted roadside request.
namespace SyleVel.D2CPlatform.Shared.Client.Features.RoadSideAssistance;

public class RoadSideCustomerResponseModel
{
    public string CallIDX { get; set; }
}
