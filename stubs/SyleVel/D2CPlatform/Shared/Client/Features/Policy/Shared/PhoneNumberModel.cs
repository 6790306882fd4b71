// Stand-in for the maker's shared library (not served): a phone number.
using SyleVel.D2CPlatform.Models.BusinessEntity.Policy;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

public class PhoneNumberModel
{
    public string Number { get; set; }
    public string Type { get; set; }
}

public static class PhoneNumberModelExtensions
{
    public static PhoneNumberInfo ToBusinessEntity(this PhoneNumberModel phone) => phone == null ? null : new PhoneNumberInfo { Number = phone.Number, Type = phone.Type };
}
