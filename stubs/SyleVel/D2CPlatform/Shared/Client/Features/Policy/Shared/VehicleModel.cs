// Stand-in for the maker's shared library (not served): a vehicle on a policy.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

public class VehicleModel
{
    public string Type { get; set; }
    public string Make { get; set; }
    public string Model { get; set; }
    public string VinSymbol { get; set; }
    public int? Year { get; set; }
    public string FullName => $"{Year} {Make} {Model}".Trim();
}
