// Stand-in for the maker's shared library (not served): a roadside service request.
namespace SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;

public class NsdCustomerServiceRequest
{
    public NsdVehicle Vehicle { get; set; }
    public NsdService Service { get; set; }
    public NsdCustomerInfo CustomerInfo { get; set; }
    public NsdDropOffLocation DropOffLocation { get; set; }
    public NsdServiceLocation ServiceLocation { get; set; }
}
