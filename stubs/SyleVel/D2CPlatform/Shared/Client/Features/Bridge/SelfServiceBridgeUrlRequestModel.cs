// Stand-in for the maker's shared library (not served): a self-service bridge request.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Bridge;

public class SelfServiceBridgeUrlRequestModel
{
    public string SourceAppName { get; set; }
    public string CallbackUrl { get; set; }
    public string DestinationUrl { get; set; }
    public SelfServiceBridgePage DestinationPage { get; set; }
}
