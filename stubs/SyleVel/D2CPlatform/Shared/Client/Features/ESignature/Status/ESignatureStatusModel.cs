// Stand-in for the maker's shared library (not served): a policy's e-signature status.
namespace SyleVel.D2CPlatform.Shared.Client.Features.ESignature.Status;

public class ESignatureStatusModel
{
    public bool Required { get; set; }
    public string Url { get; set; }
}
