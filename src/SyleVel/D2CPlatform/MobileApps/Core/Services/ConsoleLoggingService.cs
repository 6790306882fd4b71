/*
 * Formats each exception or analytics event as one "[log]" line on the console. The flags only
 * change the wording of that line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Writes analytics events and exceptions to the console log.
    /// </summary>
    public class ConsoleLoggingService : ILoggingService
    {
        public void LogException(Exception ex, bool showLogToUser = false, bool isFatal = false)
        {
            Console.WriteLine($"[log] {(isFatal ? "fatal " : "")}exception{(showLogToUser ? " (shown to user)" : "")}: {ex}");
        }

        public void LogEvent(LogEventName eventName, Dictionary<string, string> properties = null, bool incAdalToken = false)
        {
            // Null properties add nothing. Otherwise the pairs follow the dictionary's enumeration
            // order, so {a=1, b=2} becomes " a=1, b=2".
            var details = properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            // The token flag only appends a note. No token is read.
            Console.WriteLine($"[log] event {eventName}{details}{(incAdalToken ? " (with user token)" : "")}");
        }
    }
}
