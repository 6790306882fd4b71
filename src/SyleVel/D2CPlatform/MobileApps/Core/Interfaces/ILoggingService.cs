/*
 * Logging for exceptions and analytics events; events take a LogEventName and optional string
 * properties.
 */
using System;
using System.Collections.Generic;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.Interfaces
{
    public interface ILoggingService
    {
        void LogException(Exception ex, bool showLogToUser = false, bool isFatal = false);

        void LogEvent(LogEventName eventName, Dictionary<string, string> properties = null, bool incAdalToken = false);
    }
}
