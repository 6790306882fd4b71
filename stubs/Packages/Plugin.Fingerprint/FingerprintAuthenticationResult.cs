// Stand-in for Plugin.Fingerprint (not served): the result of a fingerprint check.
namespace Plugin.Fingerprint.Abstractions
{
    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
    }
}
