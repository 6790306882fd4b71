/*
 * Holds brand names, phone numbers, page texts and policy links as plain settable strings, one
 * property per value, handed out through IAppSettings. Nothing is checked or given a default here,
 * so a key missing from the section stays null and reaches callers as null.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Bound from the "AppSettings" section of appsettings.json.
    /// </summary>
    public class AppSettings : IAppSettings
    {
        public string AdaWarningSigningRequest { get; set; }
        public string AppURIForEsign { get; set; }
        public string BrandName { get; set; }
        public string BrandNameShort { get; set; }
        public string CaliforniaPolicyUrl { get; set; }
        public string ClaimsDepartmentPhone { get; set; }
        public string ClaimsTitle { get; set; }
        public string CompanyPhone { get; set; }
        public string CustomerServicePhone { get; set; }
        public string DefaultContactAgentMessageText { get; set; }
        public string EditProfileDialogText { get; set; }
        public string PrivacyAndSecurityUrl { get; set; }
        public string RoadsidePhone { get; set; }
        public string StoreNotFoundErrorMessage { get; set; }
        public string TermsAndConditionsUrl { get; set; }
    }
}
