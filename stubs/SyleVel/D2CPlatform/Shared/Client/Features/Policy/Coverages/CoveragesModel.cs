// Stand-in for the maker's shared library (not served): a policy's active coverages.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;

public class CoveragesModel
{
    public List<CoverageModel> Policy { get; set; } = new();
    public List<CoverageModel> Ancillary { get; set; } = new();
}
