namespace SyleVel.D2CPlatform.MobileApps.Core.Options
{
    /// <summary>
    /// Absolute URLs from the "EndpointOptions" section of appsettings.json.
    /// </summary>
    public class EndpointOptions
    {
        public string ReinstatementCardURL { get; set; }
        public string AppleStoreDA { get; set; }
        public string GoogleStoreDA { get; set; }
        public string EService { get; set; }
        public string ContactPreferencesCssCallbackURI { get; set; }
        public string ContactPreferencesCssLink { get; set; }
    }
}
