using System.Reactive;
using SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using ReactiveUI;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

/// <summary>
/// Chooses the roadside service for the request in NavModel.Data (codes: "LDT" tow, "FB" flatbed
/// tow, "FT" flat tire, "JS" jump start, "LO" lockout, "FD" fuel) and opens the location map.
/// </summary>
public class ServiceTypeViewModel : PolicyBaseViewModel
{
    private NsdCustomerServiceRequest _request;

    public ReactiveCommand<string, Unit> ServiceSelectedCommand { get; }

    public ServiceTypeViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        Title = "Select a Service";
        ServiceSelectedCommand = ReactiveCommand.CreateFromTask<string>(SelectServiceAsync);
    }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        _request = initData?.Data as NsdCustomerServiceRequest;
    }

    private async Task SelectServiceAsync(string code)
    {
        _request.Service ??= new NsdService();
        _request.Service.Name = code;
        await _navigationService.PushViewModel<RoadSideMapViewModel>(_request);
    }
}
