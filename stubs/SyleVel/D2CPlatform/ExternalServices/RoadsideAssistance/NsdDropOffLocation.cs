// Stand-in for the maker's shared library (not served): where a towed vehicle goes.
namespace SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;

public class NsdDropOffLocation
{
    public string Longitude { get; set; }
    public string Latitude { get; set; }
    public string Name { get; set; }
    public string Phone { get; set; }
}
