/*
 * Read-only app settings: brand names, phone numbers, URLs and fixed texts; MauiProgram binds the
 * AppSettings configuration section to an instance registered as this interface.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Interfaces
{
    /// <summary>
    /// The app's settings, read from the embedded settings file.
    /// </summary>
    public interface IAppSettings
    {
        string AdaWarningSigningRequest { get; }
        string AppURIForEsign { get; }
        string BrandName { get; }
        string BrandNameShort { get; }
        string CaliforniaPolicyUrl { get; }
        string ClaimsDepartmentPhone { get; }
        string ClaimsTitle { get; }
        string CompanyPhone { get; }
        string CustomerServicePhone { get; }
        string DefaultContactAgentMessageText { get; }
        string EditProfileDialogText { get; }
        string PrivacyAndSecurityUrl { get; }
        string RoadsidePhone { get; }
        string StoreNotFoundErrorMessage { get; }
        string TermsAndConditionsUrl { get; }
    }
}
