/*
 * Runs a one-shot timer per tracked session; when the timer fires, tracking stops and the app
 * navigates to login.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Session timeout: once tracking starts, the user is sent back to the login screen after
    /// "SessionTimeoutMinutes" unless tracking ends first.
    /// </summary>
    public class SessionManager : ISessionManager
    {
        private readonly INavigationService _navigationService;
        private readonly TimeSpan _timeout;
        private Timer _timer;

        public SessionManager(INavigationService navigationService, IConfiguration configuration)
        {
            _navigationService = navigationService;
            // Falls back to 15 minutes when the setting is absent.
            _timeout = TimeSpan.FromMinutes(configuration.GetValue("SessionTimeoutMinutes", 15.0));
        }

        public bool IsSessionTracking() => _timer != null;

        public Task StartTrackSessionAsync()
        {
            // Disposes any running timer first, so starting again restarts the full timeout
            // instead of adding a second timer.
            EndTrackSession();
            _timer = new Timer(_ =>
            {
                EndTrackSession();
                _navigationService.NavigateToLoginVM(true, false);
            }, null, _timeout, Timeout.InfiniteTimeSpan);
            return Task.CompletedTask;
        }

        public void EndTrackSession()
        {
            // Clears the field and disposes the old timer in one atomic exchange, so a second
            // call, or the callback racing it, finds null and does nothing.
            Interlocked.Exchange(ref _timer, null)?.Dispose();
        }
    }
}
