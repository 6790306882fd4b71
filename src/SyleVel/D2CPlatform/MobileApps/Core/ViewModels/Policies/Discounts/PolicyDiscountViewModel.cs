/*
 * Shows the discounts of the policy passed in navigation data, under a fixed page title.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.Discounts;

public class PolicyDiscountViewModel : PolicyBaseViewModel
{
    public PolicyDiscountViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        Title = "Policy Discounts";
    }

    [Reactive]
    public ObservableCollection<DiscountModel> Discounts { get; set; }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);

        // The direct cast throws if Data holds a different type; when Data is null, or the policy
        // has no discounts, Discounts keeps its previous value.
        this.Policy = (PolicyModel)initData.Data;
        if (this.Policy?.Discounts != null)
        {
            // Copies the discounts into a new ObservableCollection, and the Reactive attribute
            // announces the new collection to the bound view.
            this.Discounts = new(this.Policy.Discounts);
        }
    }
}
