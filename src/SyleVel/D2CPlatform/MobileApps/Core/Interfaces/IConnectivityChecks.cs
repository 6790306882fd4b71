/*
 * Reports network availability, with start and stop calls for listening.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Interfaces
{
    public interface IConnectivityChecks
    {
        bool HasNetworkConnection { get; }

        void StartListening(bool disableTimeout);

        void StopListening();
    }
}
