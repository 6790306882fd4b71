// Stand-in for the maker's shared library (not served): the roadside service asked for.
namespace SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;

public class NsdService
{
    public string KeyLocDesc { get; set; }
    public string Notes { get; set; }
    public string Name { get; set; }
}
