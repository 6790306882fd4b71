// Stand-in for the maker's shared library (not served): the breakdown place.
namespace SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;

public class NsdServiceLocation
{
    public string Longitude { get; set; }
    public string Latitude { get; set; }
    public string Name { get; set; }
    public string Phone { get; set; }
}
