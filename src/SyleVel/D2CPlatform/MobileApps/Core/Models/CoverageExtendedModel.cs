using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.Models
{
    /// <summary>
    /// A coverage as the policy screens show it, with the policy it belongs to.
    /// </summary>
    public class CoverageExtendedModel
    {
        public CoverageExtendedModel(CoverageModel coverage, IPolicy policy)
        {
            Coverage = coverage;
            Policy = policy;
        }

        public CoverageModel Coverage { get; }
        public IPolicy Policy { get; }
        public string Name => Coverage?.Name;
        public string Description => Coverage?.Description;
        public string Limit => Coverage?.Limit;
    }
}
