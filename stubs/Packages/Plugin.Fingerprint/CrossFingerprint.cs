// Stand-in for Plugin.Fingerprint (not served): the phone's fingerprint sensor, answering from the backend data's device section.
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new DeviceFingerprint();

        private sealed class DeviceFingerprint : IFingerprint
        {
            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
            {
                var available = Stubs.Backend.Current.Device.FingerprintAvailable;
                Console.WriteLine($"[phone] fingerprint available: {available}");
                return Task.FromResult(available);
            }

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(string reason)
            {
                var device = Stubs.Backend.Current.Device;
                // Gives only NotAvailable, Succeeded or Failed from the backend data and shows no
                // prompt, unlike the plugin, which asks the user.
                var status = !device.FingerprintAvailable ? FingerprintAuthenticationResultStatus.NotAvailable
                    : device.FingerprintAccepts ? FingerprintAuthenticationResultStatus.Succeeded
                    : FingerprintAuthenticationResultStatus.Failed;
                Console.WriteLine($"[phone] fingerprint \"{reason}\": {status}");
                return Task.FromResult(new FingerprintAuthenticationResult { Status = status });
            }
        }
    }
}
