/*
 * Supplies three fixed parts of a policy coverage disclaimer as bindable strings and sets the page
 * title to the brand name from AppSettings. The constructor fills all three parts, and each setter
 * raises a change notification only when the text actually differs.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using ReactiveUI;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.Coverages;

public class CoverageDisclaimerViewModel : PolicyBaseViewModel
{
    private string _disclaimerPt1;
    private string _disclaimerPt2;
    private string _disclaimerPt3;
    
    public string DisclaimerPt1
    {
        get => this._disclaimerPt1;
        set
        {
            // Ordinal comparison means only an exact character-for-character match skips the
            // notification; text that differs only in letter case still raises PropertyChanged.
            if (string.Equals(this._disclaimerPt1, value, StringComparison.Ordinal))
            {
                return;
            }

            this._disclaimerPt1 = value;
            this.RaisePropertyChanged(nameof(DisclaimerPt1));
        }
    }
    
    public string DisclaimerPt2
    {
        get => this._disclaimerPt2;
        set
        {
            if (string.Equals(this._disclaimerPt2, value, StringComparison.Ordinal))
            {
                return;
            }

            this._disclaimerPt2 = value;
            this.RaisePropertyChanged(nameof(DisclaimerPt2));
        }
    }
    
    public string DisclaimerPt3
    {
        get => this._disclaimerPt3;
        set
        {
            if (string.Equals(this._disclaimerPt3, value, StringComparison.Ordinal))
            {
                return;
            }

            this._disclaimerPt3 = value;
            this.RaisePropertyChanged(nameof(DisclaimerPt3));
        }
    }

    public CoverageDisclaimerViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        Title = AppSettings.BrandName;
        DisclaimerPt1 = "The information presented in this App is not a declarations page, policy, or endorsement, nor any part thereof.";
        // The second and third parts begin with a space so that, shown one after another, they
        // read as sentences continuing the first.
        DisclaimerPt2 =
            " Recent changes to the policy may not be reflected.";
            // The brand name is joined into the third part once, at construction, so a later
            // change to AppSettings.BrandName does not alter this text.
            DisclaimerPt3 = " If you have any questions about this information or would like to obtain the most current information, a declarations page, or a copy of your policy, please contact your " + AppSettings.BrandName + " agent for assistance. \n\r";
    }
}
