/*
 * Wraps an analytics event name so logging takes a typed value; ToString returns the bare name.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Helpers
{
    /// <summary>
    /// An analytics event name.
    /// </summary>
    public class LogEventName
    {
        public LogEventName(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
