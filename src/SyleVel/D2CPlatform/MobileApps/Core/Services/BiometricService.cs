/*
 * Shows the platform fingerprint prompt with a fixed reason text and returns the plugin's result
 * unchanged.
 */
using System.Threading.Tasks;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    public class BiometricService : IBiometricService
    {
        public Task<FingerprintAuthenticationResult> ConfirmBiometricsAsync()
            => CrossFingerprint.Current.AuthenticateAsync("Confirm your fingerprint to use biometric sign-in");
    }
}
