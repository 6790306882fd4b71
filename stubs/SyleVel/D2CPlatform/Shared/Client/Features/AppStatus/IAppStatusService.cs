// Stand-in for the maker's shared library (not served): the app's service status.
using SyleVel.D2CPlatform.Models.BusinessEntity;

namespace SyleVel.D2CPlatform.Shared.Client.Features.AppStatus;

public interface IAppStatusService
{
    /// <summary>"Fine", "Down", "UpdateRequired" or "UpdateNotRequired".</summary>
    Task<ValueResponse<string>> GetAppStatusAsync(string appVersion);
}
