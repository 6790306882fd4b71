using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Reads feature flags from the "FeatureFlags" settings section; a missing flag is off.
    /// </summary>
    public class FeatureChecker : IFeatureChecker
    {
        private readonly IConfiguration _configuration;

        public FeatureChecker(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public Task<bool> IsEnabledAsync(string featureName)
            => Task.FromResult(bool.TryParse(_configuration[$"FeatureFlags:{featureName}"], out var enabled) && enabled);
    }
}
