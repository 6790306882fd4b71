// Stand-in for the maker's shared library (not served): the insured's home address.
namespace SyleVel.D2CPlatform.Models.BusinessEntity.Policy;

public class HomeAddress
{
    public string Address { get; set; }
    public string SecondaryAddress { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string ZipCode { get; set; }
}
