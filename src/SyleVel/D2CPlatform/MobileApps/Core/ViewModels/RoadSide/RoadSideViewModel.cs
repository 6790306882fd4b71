/*
 * Runs the roadside assistance screen. Each time the view appears it reads feature flags and the
 * policy and term held by the base view model, then sets the flags the view binds to: the
 * cancelled or expired notice, the vehicle list or no-coverage message, the request-service button
 * and the agent or commercial-vehicle panels. LoadData runs these steps in a fixed order and
 * clears IsBusy in its finally block. The commands log analytics events and navigate onward.
 * Tapping a vehicle builds a service request that carries the key location received earlier
 * through Init.
 */
using Newtonsoft.Json;
using ReactiveUI;
using System.Reactive;
using SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;
using SyleVel.D2CPlatform.MobileApps.Core.Extensions;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Coverages;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.RoadSideAssistance;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

public class RoadSideViewModel : PolicyBaseViewModel
{
    /// <summary>
    /// Shared payload for the 911, roadside-number and checklist log events, so each event records
    /// which page it came from.
    /// </summary>
    private readonly Dictionary<string, string> _logDetails = new Dictionary<string, string>
    {
        { "FromPage", "Roadside First Page" }
    };
    private bool _isRoadSideEnabled;

	public bool IsRoadSideEnabled
	{
		get
		{
			return _isRoadSideEnabled;
		}
		set
		{
			// Notifies only on a real change. The other bound properties below use the same
			// pattern.
			if (_isRoadSideEnabled != value)
			{
				_isRoadSideEnabled = value;
				this.RaisePropertyChanged("IsRoadSideEnabled");
			}
		}
	}

	private string _roadSideCancelledMessage;

	public string RoadSideCancelledMessage
	{
		get
		{
			return _roadSideCancelledMessage;
		}
		set
		{
			// Ordinal comparison, so a message that differs only in letter case still counts as a
			// change and raises a notification.
			if (!string.Equals(_roadSideCancelledMessage, value, StringComparison.Ordinal))
			{
				_roadSideCancelledMessage = value;
				this.RaisePropertyChanged("RoadSideCancelledMessage");
			}
		}
	}

	private bool _hasLocationPermission;

	public bool HasLocationPermission
	{
		get
		{
			return _hasLocationPermission;
		}
		set
		{
			if (_hasLocationPermission != value)
			{
				_hasLocationPermission = value;
				this.RaisePropertyChanged("HasLocationPermission");
			}
		}
	}

	private List<VehicleModel> _vehicles;

	public List<VehicleModel> Vehicles
	{
		get
		{
			return _vehicles;
		}
		set
		{
			// List<T> does not override Equals, so this compares references. A new list instance
			// always notifies, even when its contents match the old one.
			if (!object.Equals(_vehicles, value))
			{
				_vehicles = value;
				this.RaisePropertyChanged("Vehicles");
			}
		}
	}

	/// <summary>
	/// Starts as true, so the list stays visible unless LoadCoverages finds the ancillary coverages
	/// and none is named "Road".
	/// </summary>
	private bool _showVehicleListControl = true;

	public bool ShowVehicleListControl
	{
		get
		{
			return _showVehicleListControl;
		}
		set
		{
			if (_showVehicleListControl != value)
			{
				_showVehicleListControl = value;
				this.RaisePropertyChanged("ShowVehicleListControl");
			}
		}
	}

	private bool _showNoCoverageMessage;

	public bool ShowNoCoverageMessage
	{
		get
		{
			return _showNoCoverageMessage;
		}
		set
		{
			if (_showNoCoverageMessage != value)
			{
				_showNoCoverageMessage = value;
				this.RaisePropertyChanged("ShowNoCoverageMessage");
			}
		}
	}

	private bool _showPolicyCanceledMessage;

	public bool ShowPolicyCanceledMessage
	{
		get
		{
			return _showPolicyCanceledMessage;
		}
		set
		{
			if (_showPolicyCanceledMessage != value)
			{
				_showPolicyCanceledMessage = value;
				this.RaisePropertyChanged("ShowPolicyCanceledMessage");
			}
		}
	}

	private ReactiveCommand<VehicleModel, Unit> _vehicleClickedCommand;

	public ReactiveCommand<VehicleModel, Unit> VehicleClickedCommand
	{
		get
		{
			return _vehicleClickedCommand;
		}
		set
		{
			if (!object.Equals(_vehicleClickedCommand, value))
			{
				_vehicleClickedCommand = value;
				this.RaisePropertyChanged("VehicleClickedCommand");
			}
		}
	}

	private ReactiveCommand<Unit, Unit> _accidentChecklistCommand;

	public ReactiveCommand<Unit, Unit> AccidentChecklistCommand
	{
		get
		{
			return _accidentChecklistCommand;
		}
		set
		{
			if (!object.Equals(_accidentChecklistCommand, value))
			{
				_accidentChecklistCommand = value;
				this.RaisePropertyChanged("AccidentChecklistCommand");
			}
		}
	}

	private ReactiveCommand<Unit, Unit> _call911Command;

	public ReactiveCommand<Unit, Unit> Call911Command
	{
		get
		{
			return _call911Command;
		}
		set
		{
			if (!object.Equals(_call911Command, value))
			{
				_call911Command = value;
				this.RaisePropertyChanged("Call911Command");
			}
		}
	}

	private ReactiveCommand<Unit, Unit> _logCallRoadsideNumberCommand;

	public ReactiveCommand<Unit, Unit> LogCallRoadsideNumberCommand
	{
		get
		{
			return _logCallRoadsideNumberCommand;
		}
		set
		{
			if (!object.Equals(_logCallRoadsideNumberCommand, value))
			{
				_logCallRoadsideNumberCommand = value;
				this.RaisePropertyChanged("LogCallRoadsideNumberCommand");
			}
		}
	}

	private ReactiveCommand<Unit, Unit> _onRequestServiceCommand;

	public ReactiveCommand<Unit, Unit> OnRequestServiceCommand
	{
		get
		{
			return _onRequestServiceCommand;
		}
		set
		{
			if (!object.Equals(_onRequestServiceCommand, value))
			{
				_onRequestServiceCommand = value;
				this.RaisePropertyChanged("OnRequestServiceCommand");
			}
		}
	}

    private readonly ICoveragesService _coverageService;
    private readonly IRoadSideService _roadSideService;

    public RoadSideViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc)
        : base(l, essentials, p, n, m, c, idc)
    {
        // Set before any loading starts, so the view shows as busy until LoadData's finally block
        // clears it.
        IsBusy = true;
        Title = Resources.AppResources.RoadSideAssistanceTitle;
        _coverageService = this.Service<ICoveragesService>();
        _roadSideService = this.Service<IRoadSideService>();
        IsBackButtonVisible = true;

        VehicleClickedCommand = ReactiveCommand.CreateFromTask<VehicleModel>(ExecuteVehicleClickedCommand);
        AccidentChecklistCommand = ReactiveCommand.CreateFromTask(async delegate ()
        {
            await ExecuteAccidentChecklistCommand();
        });
        Call911Command = ReactiveCommand.Create(ExecuteCall911Command);
        LogCallRoadsideNumberCommand = ReactiveCommand.Create(ExecuteLogCallRoadsideNumberCommand);
        OnRequestServiceCommand = ReactiveCommand.Create(ExecuteRequestServiceCommand);
    }

    private string _keyLocation;

    /// <summary>
    /// The navigation payload is kept only when it is a string. Otherwise _keyLocation keeps its
    /// previous value, null at first, and that value later becomes KeyLocDesc on the service
    /// request.
    /// </summary>
    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        if (initData.Data is string keyLocation)
        {
            _keyLocation = keyLocation;
        }
    }

    /// <summary>
    /// async void because it overrides an event-style handler. LoadData catches its own exceptions,
    /// and it runs on every appearance, so the data is reloaded each time the page comes back into
    /// view.
    /// </summary>
    public override async void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);
        await LoadData();
    }

    /// <summary>
    /// Makes one call, then retries only if that call failed. The loop stops early once a call
    /// succeeds with a non-null value. With maxRetries 49 that is at most 1 + 49 = 50 calls.
    /// Because the loop body runs at least once, maxRetries 0 still gives one retry. The last
    /// response is returned even if it never succeeded, and null is returned when a call throws.
    /// </summary>
    private async Task<ValueResponse<CoveragesModel>> GetActiveAsync(int maxRetries)
    {
        try
        {
            var res = await _coverageService.GetActiveCoveragesAsync(Policy.PolicyId);
            if (!res.Successful)
            {
                bool cycle = true;
                var index = 0;
                do
                {
                    res = await _coverageService.GetActiveCoveragesAsync(Policy.PolicyId);
                    if (res.Successful && res.Value is not null)
                        cycle = false;
                    index++;
                    if (index >= maxRetries)
                        cycle = false;
                } while (cycle);
            }
            return res;
        }
        catch (Exception e)
        {
            LoggingService.LogException(e);
            return null;
        }
    }

    private async Task LoadData()
    {
        try
        {
            IsRoadSideEnabled = await _featureManager.IsEnabledAsync("UseRoadsideServices");
            // The steps run in sequence. An exception in any step is logged and the steps after it
            // are skipped, but IsBusy is still cleared.
            CheckPolicyStatus();
            LoadVehicles();
            await LoadCoverages();
            await LoadRoadsideUrl();
            await CheckCvPolicyAndLoadData();
        }
        catch (Exception e)
        {
            LoggingService.LogException(e);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private void CheckPolicyStatus()
    {
        // A cancelled term takes precedence and its message shows the cancellation date. An
        // expired policy shows the term's expiration date instead. When neither holds, both
        // properties keep their current values.
        if (CurrentTerm?.Flags.IsCancelled ?? false)
        {
            RoadSideCancelledMessage = string.Format(Resources.AppResources.RoadSideCanceledPolicyMessage, CurrentTerm.CancellationDate);
            ShowPolicyCanceledMessage = true;
        }
        else if (Policy?.Flags?.IsExpired ?? false)
        {
            RoadSideCancelledMessage = string.Format(Resources.AppResources.RoadSideCanceledPolicyMessage, CurrentTerm.ExpirationDate);
            ShowPolicyCanceledMessage = true;
        }
    }

    private void LoadVehicles()
    {
        // Vehicles are loaded only when the term is not expired. Watercraft are filtered out
        // first, then only vehicles whose Type is exactly "PPA" are kept (case-sensitive). A null
        // term or vehicle list leaves Vehicles null.
        if (!(CurrentTerm?.Flags?.IsExpired ?? false))
        {
            Vehicles = CurrentTerm?.Vehicles?.FilterWatercraftVehicles()?.Where((VehicleModel c) => c.Type.Equals("PPA", StringComparison.Ordinal))?.ToList();
            // Raises the notification again, covering the case where the setter saw an equal
            // reference and stayed silent.
            OnPropertyChanged("Vehicles");
        }
    }

    private async Task LoadCoverages()
    {
        // Applies only to the three brands tested here, and only when a policy is loaded.
        if ((Maui.App.IsBrandDirectAuto || Maui.App.IsBrandJALTARIX || Maui.App.IsBrandJALTARIX360) && Policy != null)
        {
            // Reuses coverages that are already populated. Otherwise it fetches them with up to 49
            // retries, and a failed fetch leaves the value null.
            if (AdditionalCoverages is null)
            {
                AdditionalCoverages = (await GetActiveAsync(49))?.Value?.Ancillary;
            }
            if (AdditionalCoverages != null)
            {
                // True only if some ancillary coverage is named "Road", ignoring case, e.g. "ROAD"
                // matches. If the coverages are still null, the flag keeps its default of true and
                // the no-coverage message stays hidden.
                ShowVehicleListControl = AdditionalCoverages.Any((CoverageModel c) => c.Name.Equals("Road", StringComparison.OrdinalIgnoreCase));
            }
            if (!ShowVehicleListControl)
            {
                ShowNoCoverageMessage = true;
            }
        }
    }

    private async Task LoadRoadsideUrl()
    {
        // Only the Encompass brand fetches a request-service URL.
        if (Maui.App.IsBrandEncompass && Policy != null)
        {
            await GetEncompassRoadsideUrlAsync();
        }
    }

    private async Task CheckCvPolicyAndLoadData()
    {
        // The flag is read before the product is checked. The product must equal "CV" exactly for
        // the agent or commercial-vehicle panels to load.
        bool isCvPolicyEnabled = await FeatureManager.IsEnabledAsync("EnableCVPolicy");
        if (Policy.Product.Equals("CV") && isCvPolicyEnabled)
        {
            LoadCVRoadsideData();
        }
    }

    /// <summary>
    /// Passed to the web page view by the request-service command. It is assigned only when the
    /// service returns a non-empty URL.
    /// </summary>
    private string _arsUrl = null!;

	public bool IsBusy
	{
		get
		{
			return _isBusy;
		}
		set
		{
			if (_isBusy != value)
			{
				_isBusy = value;
				this.RaisePropertyChanged("IsBusy");
			}
		}
	}

	private bool _isBusy;

	public bool DisplayRequestService
	{
		get
		{
			return _displayRequestService;
		}
		set
		{
			if (_displayRequestService != value)
			{
				_displayRequestService = value;
				this.RaisePropertyChanged("DisplayRequestService");
			}
		}
	}

	private bool _displayRequestService;

	public AgentDetailsModel AgentDetails
	{
		get
		{
			return _agentDetails;
		}
		set
		{
			if (!object.Equals(_agentDetails, value))
			{
				_agentDetails = value;
				this.RaisePropertyChanged("AgentDetails");
			}
		}
	}

	private AgentDetailsModel _agentDetails;

	public bool AgentChannelVisibility
	{
		get
		{
			return _agentChannelVisibility;
		}
		set
		{
			if (_agentChannelVisibility != value)
			{
				_agentChannelVisibility = value;
				this.RaisePropertyChanged("AgentChannelVisibility");
			}
		}
	}

	private bool _agentChannelVisibility;

	public bool IsCVPolicyVisibility
	{
		get
		{
			return _isCVPolicyVisibility;
		}
		set
		{
			if (_isCVPolicyVisibility != value)
			{
				_isCVPolicyVisibility = value;
				this.RaisePropertyChanged("IsCVPolicyVisibility");
			}
		}
	}

	private bool _isCVPolicyVisibility;

	/// <summary>
	/// Does nothing when the EnableARSUrl flag is off, so DisplayRequestService keeps its current
	/// value. A null response or an empty URL sets it to false and hides the button.
	/// </summary>
	private async Task GetEncompassRoadsideUrlAsync()
    {
        try
        {
            bool isArsUrlEnabled = await _featureManager.IsEnabledAsync("EnableARSUrl");
            if (!isArsUrlEnabled)
            {
                return;
            }

			string policyNumber = Policy.PolicyNumber;
			ValueResponse<RoadsideResponse> response = await _roadSideService.GetEncompassRoadsideUrl(policyNumber);
            DisplayRequestService = !string.IsNullOrEmpty(response?.Value?.ARSUrl);
            if (DisplayRequestService)
            {
                _arsUrl = response.Value.ARSUrl;
            }
        }
        catch (Exception e)
        {
            LoggingService.LogException(e);
        }
        finally
        {
            // Also clears IsBusy, even though LoadData's finally block does the same afterwards.
            IsBusy = false;
        }
    }

    private void LoadCVRoadsideData()
    {
        try
        {
            IsBusy = true;

            // A non-zero distribution channel shows the agent details. Zero shows the
            // commercial-vehicle panel instead. Neither flag is set back to false here.
            if (Policy.DistributionChannel != 0)
            {
                AgentDetails = Policy?.AgentDetails;
                AgentChannelVisibility = true;
            }
            else
            {
                IsCVPolicyVisibility = true;
            }

            IsBusy = false;
        }
        catch (Exception e)
        {
            LoggingService.LogException(e);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Copies the tapped vehicle into a request. A null Year stays null after the conversion to
    /// string. The vehicle is serialized to JSON for the log event before navigating.
    /// </summary>
    private async Task ExecuteVehicleClickedCommand(VehicleModel vehicleModel)
    {
        NsdCustomerServiceRequest customerServiceRequest = new NsdCustomerServiceRequest
        {
            Vehicle = new NsdVehicle
            {
                Make = vehicleModel.Make,
                Model = vehicleModel.Model,
                Vin = vehicleModel.VinSymbol,
                Year = vehicleModel.Year?.ToString()
            }
        };
        Dictionary<string, string> jsonFormatVehicle = new Dictionary<string, string> { { "Vehicle", JsonConvert.SerializeObject(customerServiceRequest.Vehicle) } };
        LoggingService.LogEvent(LogEventNames.Roadside_Vehicle_selected, jsonFormatVehicle);
        bool isRoadsideDay2Enabled = await _featureManager.IsEnabledAsync("RoadsideDay2");
        // With RoadsideDay2 on, the request gets a Service carrying the key location and goes to
        // the service-type page. Otherwise it goes to the driver contact page with no Service set.
        if (isRoadsideDay2Enabled)
        {
            customerServiceRequest.Service = new NsdService();
            customerServiceRequest.Service.KeyLocDesc = _keyLocation;
            await _navigationService.PushViewModel<ServiceTypeViewModel>(customerServiceRequest);
        }
        else
        {
            await _navigationService.PushViewModel<DriverContactInfoViewModel>(customerServiceRequest);
        }
    }

    private void ExecuteCall911Command()
    {
        LoggingService.LogEvent(LogEventNames.Call_911_Click, _logDetails);
        // Dials through the essentials wrapper after logging the event.
        _essentials.PlacePhoneCall("911");
    }

    /// <summary>
    /// Only records the analytics event. This method places no call itself.
    /// </summary>
    private void ExecuteLogCallRoadsideNumberCommand()
    {
        LoggingService.LogEvent(LogEventNames.Call_RoadsideNumber_Click, _logDetails);
    }

    /// <summary>
    /// The location lookup only writes coordinates to the console. Every exception from the lookup
    /// is swallowed, so navigation to the web page always follows, carrying whatever _arsUrl
    /// currently holds.
    /// </summary>
    private async void ExecuteRequestServiceCommand()
    {
        try
        {
            var location = await Geolocation.GetLastKnownLocationAsync();

            if (location != null)
            {
                Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
            }
        }
        catch (FeatureNotSupportedException)
        {
        }
        catch (FeatureNotEnabledException)
        {
        }
        catch (PermissionException)
        {
        }
        catch (Exception)
        {
        }
        await _navigationService.PushViewModel<ARSWebPageViewModel>(_arsUrl);
    }

    /// <summary>
    /// Logs the event, then opens the checklist page without passing any data.
    /// </summary>
    private async Task ExecuteAccidentChecklistCommand()
    {
        LoggingService.LogEvent(LogEventNames.Roadside_Checklist_Click, _logDetails);
        await _navigationService.PushViewModel<AccidentChecklist.AccidentChecklistViewModel>();
    }
}
