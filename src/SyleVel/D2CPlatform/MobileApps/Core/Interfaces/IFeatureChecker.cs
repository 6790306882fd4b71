/*
 * Answers asynchronously whether a named feature is on.
 */
using System.Threading.Tasks;

namespace SyleVel.D2CPlatform.MobileApps.Core.Interfaces
{
    public interface IFeatureChecker
    {
        Task<bool> IsEnabledAsync(string featureName);
    }
}
