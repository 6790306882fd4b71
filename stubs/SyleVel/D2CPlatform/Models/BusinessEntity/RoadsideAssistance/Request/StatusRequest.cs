// Stand-in for the maker's shared library (not served): a roadside status query.
namespace SyleVel.D2CPlatform.Models.BusinessEntity.RoadsideAssistance.Request;

public class StatusRequest
{
    public string CallIDX { get; set; }
}
