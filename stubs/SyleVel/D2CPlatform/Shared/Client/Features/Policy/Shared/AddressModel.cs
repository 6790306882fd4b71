// Stand-in for the maker's shared library (not served): a postal address.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

public class AddressModel
{
    public string Address { get; set; }
    public string SecondaryAddress { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string ZipCode { get; set; }
    public string FullAddress => string.Join(", ", new[] { Address, SecondaryAddress, $"{City}, {State} {ZipCode}".Trim(' ', ',') }.Where(s => !string.IsNullOrWhiteSpace(s)));
}
