/*
 * Backs the roadside assistance web page. The constructor sets the page title, and Init runs the
 * base initialization and then copies a string passed as navigation data into WebViewSource; the
 * [Reactive] attribute makes that assignment raise a change notification.
 */
using System;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

public class ARSWebPageViewModel : PolicyBaseViewModel
{
    [Reactive] public string WebViewSource { get; set; }

    #region --Constructor(s)--
    public ARSWebPageViewModel
    (
        ILoggingService l,
        IEssentialsWrapper essentials,
        IPopUpHelper p,
        INavigationService n,
        IMessagingCenterWrapper m,
        IConnectivityChecks c,
        IDCardService idc
    )
       : base(l, essentials, p, n, m, c, idc)
    {
        Title = AppResources.RoadSideAssistanceTitle;
    }
    #endregion

    #region --Overrides--
    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);

        // Only string data is used. Null or any other type leaves WebViewSource unchanged, which
        // is null if nothing was assigned before.
        if (initData.Data is string url)
        {
            WebViewSource = url;
        }
    }
    #endregion
}
