// Stand-in for Plugin.Fingerprint (not served): the fingerprint sensor's interface.
namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        Task<FingerprintAuthenticationResult> AuthenticateAsync(string reason);
    }
}
