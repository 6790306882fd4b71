// Stand-in for the maker's shared library (not served): a phone number record.
namespace SyleVel.D2CPlatform.Models.BusinessEntity.Policy;

public class PhoneNumberInfo
{
    public string Number { get; set; }
    public string Type { get; set; }
}
