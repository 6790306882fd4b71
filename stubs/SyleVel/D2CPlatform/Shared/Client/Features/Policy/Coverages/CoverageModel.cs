// Stand-in for the maker's shared library (not served): a coverage.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;

public class CoverageModel
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string Limit { get; set; }
}
