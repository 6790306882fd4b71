/*
 * Sets up the contact screen. After the base initialisation, it chooses which of two views to
 * show, using the brand, the policy's product and distribution channel, and a feature flag. Init
 * starts SetAgentDetails without awaiting it, so the display flags may change after Init has
 * returned. On brands other than JALTARIX and JALTARIX360, both flags stay false and AgentDetails
 * is never assigned.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using SyleVel.D2CPlatform.Models.Enums;
using ReactiveUI.Fody.Helpers;


namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.ContactUs;
public partial class ContactUsViewModel : PolicyBaseViewModel
{
    #region Reactive Properties
    [Reactive] public AgentDetailsModel AgentDetails { get; set; }
    /// <summary>
    /// Written by hand rather than with [Reactive]. It raises a change notification only when the
    /// value really changes, and its starting value comes from the brand check on the backing
    /// field.
    /// </summary>
    public bool ShowConfDialog
    {
        get => showConfDialog;
        set
        {
            if (showConfDialog == value)
                return;

            showConfDialog = value;
            RaisePropertyChanged(nameof(ShowConfDialog));
        }
    }

    private bool showConfDialog = Maui.App.IsBrandEncompass;
    [Reactive] public bool ShouldDisplay { get; set; }
    [Reactive] public bool ShouldDisplayAgentViewControl { get; set; }
    #endregion
    /// <summary>
    /// All services go straight to the base class; this constructor only sets the title.
    /// </summary>
    public ContactUsViewModel(
        ILoggingService l,
        IEssentialsWrapper essentials,
        IPopUpHelper p,
        INavigationService n,
        IMessagingCenterWrapper m,
        IConnectivityChecks c,
        IDCardService idc)
        : base(l, essentials, p, n, m, c, idc)
    {
        Title = AppResources.MenuOptionContact;
    }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);

        // Runs after base.Init has finished. Because SetAgentDetails is async void, Init continues
        // as soon as that method reaches its first incomplete await.
        SetAgentDetails();

    }

    private async void SetAgentDetails()
    {
        if (!Maui.App.IsBrandJALTARIX &&
            !Maui.App.IsBrandJALTARIX360)
        {
            return;
        }
        // A null Policy leaves AgentDetails null here.
        AgentDetails = Policy?.AgentDetails;

            
        // JALTARIX360 always shows the general view, whatever the product or channel.
        if (Maui.App.IsBrandJALTARIX360)
        {
            ShouldDisplay = true;
            return;
        }
        if (Maui.App.IsBrandJALTARIX || Maui.App.IsBrandDirectAuto)
        {
            // This is the method's only await, so the flags below may be set after Init has
            // completed.
            bool ShowUWOContact = await FeatureManager.IsEnabledAsync("EnableCVPolicy");

            //CHECK and POLICY DIST
            if (Policy.Product.Equals("CV") & ShowUWOContact)
            {
                // With the CV product and the flag on, any channel other than NotSet shows the
                // agent view, not only Agent; NotSet falls back to the general view.
                if (Policy.DistributionChannel != Channel.NotSet)
                {
                    ShouldDisplayAgentViewControl = true;
                }
                else
                {
                    ShouldDisplay = true;
                }
                return;

            }
        }

        // Reached for every JALTARIX policy that the CV branch above has not handled. Only an
        // Agent channel shows the agent view.
        if(Policy.DistributionChannel == Channel.Agent)
        {
            ShouldDisplayAgentViewControl = true;
        }
        else
        {
            ShouldDisplay = true;
        }
    }
}
