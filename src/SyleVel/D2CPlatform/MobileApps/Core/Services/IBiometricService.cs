/*
 * Contract for one fingerprint check, returning the plugin result for the caller to inspect.
 */
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    public interface IBiometricService
    {
        Task<FingerprintAuthenticationResult> ConfirmBiometricsAsync();
    }
}
