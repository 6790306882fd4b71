/*
 * View model for a roadside drop confirmation screen. Init takes the roadside request from the
 * navigation data, shows its call ID and fetches the tow truck arrival time once, then polls for
 * it every five seconds. The drop location comes from GPS during Init or from the location search
 * page through the "LocationSelected" message. Either source goes through ApplyLocation, which
 * re-sends it as "DropLocationUpdate" and sets LocationText. The timer stops while the page is
 * hidden and restarts when it appears again. The call and cancel actions both end in dialing the
 * roadside phone, with a clipboard fallback.
 */
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using SyleVel.D2CPlatform.MobileApps.Core.Constants;
using SyleVel.D2CPlatform.MobileApps.Core.Extensions;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Models.BusinessEntity.RoadsideAssistance.Request;
using SyleVel.D2CPlatform.Shared.Client.Features.Policies;
using SyleVel.D2CPlatform.Shared.Client.Features.RoadSideAssistance;
using SyleVel.D2CPlatform.Shared.Client.Features.Policies.Models;
using System.Web;
using SyleVel.D2CPlatform.Maui;
using Services.Models;
using System.Collections.Generic;
using System.Reactive;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using Microsoft.Maui.Devices.Sensors;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

public class RoadSideConfirmDropViewModel : PolicyBaseViewModel
{
    private readonly IRoadSideService _roadSideService;
    private RoadSideCustomerResponseModel _roadSideCustomerResponseModel;
    public readonly IEssentialsWrapper _essentialsService;
    private readonly IMessagingCenterWrapper _messagingCenter;
    private GeoCodeLocation _currentLocation;
    /// <summary>
    /// Created only by StartPolling, so it stays null until Init gets that far; the appear and
    /// disappear handlers use null-conditional calls for that reason.
    /// </summary>
    private IDispatcherTimer _pollingTimer;
    /// <summary>
    /// Sent with every call-roadside-number log event, so the event records which page it came
    /// from.
    /// </summary>
    private Dictionary<string, string> _logDetails = new Dictionary<string, string>() { { "FromPage", "Roadside Confirmation Page" } };

    /// <summary>
    /// The command setters skip the change notification when the same command instance is assigned
    /// again.
    /// </summary>
    public ReactiveCommand<Unit, Unit> RefreshCommand
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            this.RaisePropertyChanged();
        }
    }

    public ReactiveCommand<Unit, Unit> CallDriverCommand
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            this.RaisePropertyChanged();
        }
    }

    public ReactiveCommand<Unit, Unit> CancelCommand
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            this.RaisePropertyChanged();
        }
    }

    public ReactiveCommand<Unit, Unit> LogCallRoadsideNumberCommand
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            this.RaisePropertyChanged();
        }
    }

    public ReactiveCommand<Unit, Unit> OnBackCommand
    {
        get => field;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            this.RaisePropertyChanged();
        }
    }

    [Reactive]
    public string LocationText
    {
        get => field;
        set
        {
            // The comparison ignores letter case, so a new value that differs only in case is
            // dropped; "MAIN ST" arriving after "Main St" leaves "Main St" on screen. DriverNote,
            // CallID and ArrivalTime follow the same rule.
            if (string.Equals(field, value, StringComparison.OrdinalIgnoreCase)) return;
            this.RaiseAndSetIfChanged(ref field, value);
            this.RaisePropertyChanged();
        }
    }

    [Reactive]
    public string DriverNote
    {
        get => field;
        set
        {
            if (string.Equals(field, value, StringComparison.OrdinalIgnoreCase)) return;
            this.RaiseAndSetIfChanged(ref field, value);
            this.RaisePropertyChanged();
        }
    }

    [Reactive]
    public string CallID
    {
        get => field;
        set
        {
            if (string.Equals(field, value, StringComparison.OrdinalIgnoreCase)) return;
            this.RaiseAndSetIfChanged(ref field, value);
            this.RaisePropertyChanged();
        }
    }

    [Reactive]
    public string ArrivalTime
    {
        get => field;
        set
        {
            if (string.Equals(field, value, StringComparison.OrdinalIgnoreCase)) return;
            this.RaiseAndSetIfChanged(ref field, value);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Pixel height divided by density gives device-independent units, and 40% of that is returned;
    /// a 2400 px display at density 3 gives 800, then 320.
    /// </summary>
    public double ScreenHeight => (DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density) * 0.4;

    /// <summary>
    /// Commands are built here: task-based ones for actions that await popups or service calls, and
    /// plain ones for the log and back actions.
    /// </summary>
    public RoadSideConfirmDropViewModel(ILoggingService l
       , IEssentialsWrapper essentials
       , IPopUpHelper p
       , INavigationService n
       , IMessagingCenterWrapper m
       , IConnectivityChecks c
        , IDCardService idc,
        IRoadSideService rs)
       : base(l
       , essentials
       , p
       , n
       , m
       , c
       , idc
       )
    {
        Title = AppResources.RoadSideAssistanceTitle;
        _roadSideService = rs;
        _essentialsService = essentials;
        _messagingCenter = m;

        //Commands
        CallDriverCommand = ReactiveCommand.CreateFromTask(CallDriver);
        RefreshCommand = ReactiveCommand.CreateFromTask(ExecuteRefreshCommand);
        CancelCommand = ReactiveCommand.CreateFromTask(CancelRequest);
        LogCallRoadsideNumberCommand = ReactiveCommand.Create(ExecuteLogCallRoadsideNumberCommand);
        OnBackCommand = ReactiveCommand.Create(ExecuteBackCommand);
    }

    public override void ViewIsAppearing(object sender, EventArgs e)
    {
        // Logs the screen view and resumes the status polling paused when the page was hidden;
        // loading the request, subscribing and starting the polling all happen in Init.
        LoggingService.LogEvent(LogEventNames.Roadside_Confirm_Location_Screen_View);
        _pollingTimer?.Start();
    }

    public override void ViewIsDisappearing(object sender, EventArgs e)
    {
        base.ViewIsDisappearing(sender, e);
        // Polling pauses while the page is hidden; the search subscription ends when it is popped.
        _pollingTimer?.Stop();
        if (ViewModelPopping)
        {
            _messagingCenter.UnSubscribe<LocationSearchViewModel, GeoCodeLocation>(this, "LocationSelected");
        }
    }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        // A null Data or any other type fails the type test, so an empty model is used and later
        // CallIDX reads still have an object to read from.
        _roadSideCustomerResponseModel = initData.Data is RoadSideCustomerResponseModel ? initData.Data as RoadSideCustomerResponseModel : new RoadSideCustomerResponseModel();
        //Get User Selected Location 
        _messagingCenter.Subscribe<LocationSearchViewModel, GeoCodeLocation>(this, "LocationSelected", (sender, loc) =>
        {
            // Null selections are ignored, so the last applied location stays.
            if (loc != null)
                ApplyLocation(loc);
        });

        // The label text is followed by a space and the raw CallIDX; an empty model yields the
        // label and a trailing space plus the default CallIDX text.
        CallID = $"{AppResources.RoadSideDropCallID} {_roadSideCustomerResponseModel.CallIDX}";
        //Get Tow Truck ETA
        await GetServiceStatus();

        //Start Polling
        StartPolling();

        //Get Vehicle Current location
        _currentLocation = await LoadCurrentLocationByGPS();
        // The GPS lookup runs after polling has started, so its wait of up to five seconds doesn't
        // hold back the first arrival time. A failed lookup leaves LocationText unchanged until
        // the user picks a place.
        if (_currentLocation != null)
        {
            ApplyLocation(_currentLocation);
        }
    }

    private void StartPolling()
    {
        // The timer is kept so that leaving the page stops it and showing it again restarts it.
        // Each tick is another status call and another ArrivalTime update.
        var timer = _pollingTimer = Application.Current.Dispatcher.CreateTimer();
        // Every five seconds another status request is sent and ArrivalTime is rewritten.
        timer.Interval = TimeSpan.FromSeconds(5);
        timer.Tick += (s, e) =>
        {
            // The tick handler only queues the work and returns. A slow status call therefore
            // doesn't delay the next tick, and calls can overlap.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await GetServiceStatus();
            });
        };
        timer.Start();
    }


    public async Task<GeoCodeLocation> LoadCurrentLocationByGPS()
    {
        try
        {
            // The token cancels the lookup after five seconds.
            var cancelToken = new CancellationTokenSource(TimeSpan.FromSeconds(5));
            var location = await _essentials.GetCurrentLocation(cancelToken);
            // Only a null result shows the unknown-location popup. Any exception, cancellation
            // included, falls to the catch and returns null with no popup.
            if (location == null)
            {
                await NotifyUnknownLocation();
                return null;
            }
            // Only latitude and longitude come from the device; the text fields are empty strings,
            // the numeric fields are zero and the unit is miles.
            return new GeoCodeLocation("", "", location.Latitude, location.Longitude, "", 0, 0, DistanceUOM.Miles);
        }
        catch
        {
            return null;
        }
    }

    public async Task SetCurrentLocationByGPS()
    {
        // A null result is passed on as well; ApplyLocation drops it inside its main-thread
        // callback.
        _currentLocation = await LoadCurrentLocationByGPS();

        //Update UI
        ApplyLocation(_currentLocation);
    }

    public void ApplyLocation(GeoCodeLocation loc)
    {
        try
        {
            // The null check and the UI update both run on the main thread, so callers on any
            // thread can pass locations here.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (loc == null) return;

                //Log location message
                _messagingCenter.Send(this, "DropLocationUpdate", loc);

                //Update UI
                LocationText = loc.MainText;
            });
        }
        catch
        {
        }
    }

    public void OpenPlaceSearchPage()
    {
        // The selection made on that page comes back through the "LocationSelected" subscription
        // made in Init.
        _navigationService.PushViewModel<LocationSearchViewModel>();
    }

    private async Task GetServiceStatus()
    {
        //Get Tow Truck ETA
        var request = new StatusRequest() { CallIDX = _roadSideCustomerResponseModel.CallIDX };
        var response = await _roadSideService.GetServiceStatus(request);
        // A null Value or Time is formatted as an empty string, leaving the arrival slot blank
        // instead of throwing.
        ArrivalTime = string.Format(AppResources.RoadSideDropArrivalTime, response.Value?.Time);
    }


    private async Task ExecuteRefreshCommand()
    {
        //Get Tow Truck ETA
        await GetServiceStatus();
    }

    private async Task NotifyUnknownLocation()
    {
        // The accept button closes the popup through the base class HidePopup.
        await _popupHelper.ShowPopup(new PopUpConfigModel()
        {
            Title = AppResources.RoadSideMapLocationUnknown,
            Description = AppResources.RoadSideMapLocationUnknownBody,
            DescriptionTextType = TextType.Text,
            ButtonMode = PopUpButtonMode.OneButton,
            AcceptAction = () => { HidePopup(); },
            AcceptButtonTitle = "OK",
            AllowBackgroundTapToClose = true
        });
    }

    private async Task CancelRequest()
    {
        // Nothing is sent to the roadside service here; the user is asked to call instead.
        // Accepting hides the popup, logs the cancel click and then dials through CallDriver, so
        // the cancel path logs two events.
        await _popupHelper.ShowPopup(new PopUpConfigModel()
        {
            Title = "Call to Cancel",
            Description = "If you would like to cancel your service request, please call " + App.Settings.RoadsidePhone,
            DescriptionTextType = TextType.Text,
            ButtonMode = PopUpButtonMode.TwoButtons,
            DeclineAction = () => { _popupHelper.HidePopup(); },
            DeclineButtonTitle = AppResources.CancelButtonText,
            AcceptButtonTitle = "Call",
            AcceptAction = async () =>
            {
                _popupHelper.HidePopup();
                LoggingService.LogEvent(LogEventNames.Roadside_Request_Complete_Click_Cancel);
                await CallDriver();
            },
            AllowBackgroundTapToClose = true
        });
    }

    /// <summary>
    /// If PlacePhoneCall returns false, the roadside number is copied to the clipboard and a popup
    /// explains that the phone could not dial.
    /// </summary>
    private async Task CallDriver()
    {
        // The cancel-click event is logged by the cancel popup, not here.
        ExecuteLogCallRoadsideNumberCommand();

        var phoneNumber = App.Settings.RoadsidePhone;

        if (!_essentialsService.PlacePhoneCall(App.Settings.RoadsidePhone))
        {
            await _essentialsService.SendToClipboard(phoneNumber);
            await _popupHelper.ShowPopup(new PopUpConfigModel()
            {
                Title = AppResources.PageContentWordsNumberSentToClipboard,
                Description = AppResources.PageContentWordsCannotDialPhone,
                DescriptionTextType = TextType.Text,
                ButtonMode = PopUpButtonMode.OneButton,
                AcceptAction = () => { _popupHelper.HidePopup(); },
                AcceptButtonTitle = AppResources.PageContentWordClose,
                AllowBackgroundTapToClose = true
            });
        }
    }

    private void ExecuteLogCallRoadsideNumberCommand()
    {
        LoggingService.LogEvent(LogEventNames.Call_RoadsideNumber_Click, _logDetails);
    }

    private void ExecuteBackCommand()
    {
        // Back always goes to the dashboard, not to the page that opened this one.
        _navigationService.NavigateToDashboard();
    }
}
