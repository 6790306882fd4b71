/*
 * Shows the detail page for a policy's additional products. The constructor passes its services to
 * PolicyBaseViewModel and sets the page title. Init runs the base initialization first. It then
 * keeps the page in the loading state while it reads the PolicyModel carried in the navigation
 * data.
 */
using Microsoft.Extensions.Logging;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Models;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using ReactiveUI;
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Converters;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.AdditionalProducts
{
    public class AdditionalProductsDetailViewModel : PolicyBaseViewModel
    {
        public AdditionalProductsDetailViewModel(
           ILoggingService l,
           IEssentialsWrapper essentials,
           IPopUpHelper p,
           INavigationService n,
           IMessagingCenterWrapper m,
           IConnectivityChecks c,
           IDCardService idc) : base(l, essentials, p, n, m, c, idc)
        {

            Title = "Additional Products";
        }

        public override async Task Init(NavModel initData)
        {
            await base.Init(initData);
            // The loading state covers only the type check and assignment below, and then returns
            // to None.
            PageState = LayoutState.Loading;

            // If the data is missing or is not a PolicyModel, Policy keeps its earlier value, and
            // the page still leaves the loading state.
            if (initData?.Data is PolicyModel policy)
            {            
                Policy = policy;
            }
            
            PageState = LayoutState.None;
        }
    }
}
