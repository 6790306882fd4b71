using System.Threading.Tasks;

namespace SyleVel.D2CPlatform.MobileApps.Core.Interfaces
{
    /// <summary>
    /// Inactivity-timeout tracking of the signed-in session.
    /// </summary>
    public interface ISessionManager
    {
        bool IsSessionTracking();

        Task StartTrackSessionAsync();

        void EndTrackSession();
    }
}
