// Stand-in for the maker's shared library (not served): self-service pages.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Bridge;

public enum SelfServiceBridgePage
{
    ContactInformation
}
