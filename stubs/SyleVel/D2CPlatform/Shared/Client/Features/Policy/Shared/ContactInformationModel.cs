// Stand-in for the maker's shared library (not served): the insured's contact details.
using SyleVel.D2CPlatform.Models.BusinessEntity.Policy;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

public class ContactInformationModel
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string EmailAddress { get; set; }
    public HomeAddress HomeAddress { get; set; }
    public List<PhoneNumberModel> PhoneNumbers { get; set; } = new();
}
