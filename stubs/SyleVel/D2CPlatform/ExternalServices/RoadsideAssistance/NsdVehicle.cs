// Stand-in for the maker's shared library (not served): the vehicle of a roadside request.
namespace SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;

public class NsdVehicle
{
    public string Make { get; set; }
    public string Model { get; set; }
    public string Vin { get; set; }
    public string Year { get; set; }
}
