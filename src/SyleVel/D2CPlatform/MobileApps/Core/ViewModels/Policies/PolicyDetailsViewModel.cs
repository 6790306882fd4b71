/*
 * Init takes a policy from navigation Data, or keeps the base class's, numbers its drivers and
 * vehicles from 1 and loads active coverages by policy id. Each command pushes a sub-screen.
 * Discounts and additional products receive the Policy as navigation data; documents receive the
 * fetched list together with the policy.
 */
using System.Reactive;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Models;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.AdditionalProducts;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.Coverages;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.Discounts;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.Documents;
using SyleVel.D2CPlatform.Shared.Client.Features.Documents;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies;

/// <summary>
/// The policy's drivers, vehicles and coverages, with the way to its discounts, documents,
/// additional products and the coverage disclaimer.
/// </summary>
public class PolicyDetailsViewModel : PolicyBaseViewModel
{
    [Reactive] public List<IndexedDriverModel> Drivers { get; set; }
    [Reactive] public List<IndexedVehicleModel> Vehicles { get; set; }
    [Reactive] public List<CoverageExtendedModel> Coverages { get; set; }

    public ReactiveCommand<Unit, Unit> DiscountsCommand { get; }
    public ReactiveCommand<Unit, Unit> DocumentsCommand { get; }
    public ReactiveCommand<Unit, Unit> AdditionalProductsCommand { get; }
    public ReactiveCommand<Unit, Unit> CoverageDisclaimerCommand { get; }

    public PolicyDetailsViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        Title = "Policy Details";
        // Policy is read when the command runs, not when it is created, so the value set in Init
        // is used.
        DiscountsCommand = ReactiveCommand.CreateFromTask(() => _navigationService.PushViewModel<PolicyDiscountViewModel>(Policy));
        DocumentsCommand = ReactiveCommand.CreateFromTask(OpenDocumentsAsync);
        AdditionalProductsCommand = ReactiveCommand.CreateFromTask(() => _navigationService.PushViewModel<AdditionalProductsDetailViewModel>(Policy));
        CoverageDisclaimerCommand = ReactiveCommand.CreateFromTask(() => _navigationService.PushViewModel<CoverageDisclaimerViewModel>());
    }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        // Only a PolicyModel replaces the current policy.
        if (initData?.Data is PolicyModel policy)
        {
            Policy = policy;
        }

        // Index is one-based, e.g. the second driver gets 2. The list is null when the policy or
        // its drivers are missing.
        Drivers = Policy?.Drivers?.Select((d, i) => new IndexedDriverModel { Index = i + 1, Model = d }).ToList();
        // The flag passed to each vehicle is true only when the product code is "CV".
        Vehicles = Policy?.Vehicles?.Select((v, i) => new IndexedVehicleModel(Policy.Product == "CV") { Index = i + 1, Model = v }).ToList();
        // Coverages are left unchanged when no policy is known.
        if (Policy is not null)
        {
            var coverages = await Service<ICoveragesService>().GetActiveCoveragesAsync(Policy.PolicyId);
            // ConvertCoverage receives null when the response or its nested policy is missing.
            Coverages = ConvertCoverage(coverages?.Value?.Policy, Policy);
        }
    }

    private async Task OpenDocumentsAsync()
    {
        // Uses Policy without a null check, so it needs Init to have set a policy.
        var documents = await Service<IDocumentsService>().GetDocumentsAsync(Policy.PolicyNumber);
        // A null response or null Items sends an empty list instead of null.
        await _navigationService.PushViewModel<PolicyDocumentListViewModel>(new NavModel
        {
            Data = documents?.Items?.ToList() ?? new List<PolicyDocumentModel>(),
            Policy = Policy
        });
    }
}
