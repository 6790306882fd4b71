namespace SyleVel.D2CPlatform.MobileApps.Core.Options
{
    /// <summary>
    /// Client settings from the "ClientInfo" section of appsettings.json.
    /// </summary>
    public class ClientInfo
    {
        public string ViperAutoBaseAddress { get; set; }
    }
}
