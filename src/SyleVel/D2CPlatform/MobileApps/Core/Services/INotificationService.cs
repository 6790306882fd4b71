/*
 * Contract exposing the login flag, reinstatement status and notification list, plus an async step
 * that checks and handles a deep link after login.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    public interface INotificationService
    {
        bool FullyLoggedIn { get; set; }

        bool ReinstatementComplete { get; }

        IEnumerable<global::Services.Models.NotificationModel> Notifications { get; }

        Task CheckDeepLinkAndHandleAfterLoginAsync();
    }
}
