// Stand-in for the maker's shared library (not served): a store that takes payments.
namespace SyleVel.D2CPlatform.Shared.Client.Features.StoreLocator;

public class StoreModel
{
    public string LocationName { get; set; }
    public string FriendlyAddress { get; set; }
    public string Phone { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
