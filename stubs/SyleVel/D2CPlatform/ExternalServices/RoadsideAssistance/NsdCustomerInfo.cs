// Stand-in for the maker's shared library (not served): the roadside request's customer.
namespace SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;

public class NsdCustomerInfo
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Phone { get; set; }
    public string SmsEnabled { get; set; }
}
