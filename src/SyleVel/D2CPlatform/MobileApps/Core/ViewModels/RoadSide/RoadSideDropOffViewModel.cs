/*
 * Lets the user choose a drop-off point for a roadside request and then either passes the request
 * on or submits it. Init takes a GPS fix, and the location can change later in two ways: a fresh
 * GPS read from LocationEntryTapped, or a pick from the search page, which arrives as the
 * "LocationSelected" message. ApplyLocation stores each location in _currentLocation on the main
 * thread and broadcasts it as "LocationUpdateDropOff". ConfirmLocation first requires the point to
 * be under 15 miles from the request's service location. Under the "RoadsideDay2" flag it then
 * requires a chosen location and hands the request to the contact screen; otherwise it fills in
 * the drop-off and submits. Init must receive an NsdCustomerServiceRequest before a location is
 * confirmed.
 */
using SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.RoadSideAssistance;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Services.Models;
using System.Globalization;
using System.Reactive;
using SyleVel.D2CPlatform.MobileApps.Core.Constants;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide
{
    public class RoadSideDropOffViewModel : PolicyBaseViewModel
    {
        /// <summary>
        /// Stops a second search page from being pushed while one is open; ViewIsAppearing clears
        /// it when this screen shows again.
        /// </summary>
        private bool searchOpen;
        private readonly IMessagingCenterWrapper _messagingCenter;
        /// <summary>
        /// The last applied location, which is null until a GPS fix or selection succeeds; the
        /// distance check and the drop-off coordinates both read it.
        /// </summary>
        private GeoCodeLocation _currentLocation;
        private ReactiveCommand<Unit, Unit> confirmLocationCommand;
        private ReactiveCommand<Unit, Unit> locationEntryTapped;
        private readonly IRoadSideService _roadSideService;
        /// <summary>
        /// Set only in Init from navigation data; ConfirmLocation fills its drop-off and forwards
        /// or submits it.
        /// </summary>
        private NsdCustomerServiceRequest customerServiceRequest;

        public ReactiveCommand<Unit, Unit> ConfirmLocationCommand
        {
            get { return confirmLocationCommand; }
            set { if (Equals(confirmLocationCommand, value)) return; confirmLocationCommand = value; this.RaisePropertyChanged(); }
        }
        public ReactiveCommand<Unit, Unit> LocationEntryTapped
        {
            get { return locationEntryTapped; }
            set { if (Equals(locationEntryTapped, value)) return; locationEntryTapped = value; this.RaisePropertyChanged(); }
        }

        [Reactive] public string LocationText { get; set; }

        [Reactive] public string DriverNote { get; set; }
        public double ScreenHeight
        {
            get
            {
                // Converts pixels to device-independent units by dividing by density, then takes
                // 55 percent; for example, 2400 px at density 3 gives 800, so 440.
                return DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density * .55;

            }
        }

        public RoadSideDropOffViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc, IRoadSideService rs) : base(l, essentials, p, n, m, c, idc)
        {
            Title = AppResources.RoadSideAssistanceTitle;
            _messagingCenter = m;
            ConfirmLocationCommand = ReactiveCommand.CreateFromTask(ConfirmLocation);
            LocationEntryTapped = ReactiveCommand.CreateFromTask(SetCurrentLocationByGPS);
            _roadSideService = rs;
        }
        public override async Task Init(NavModel initData)
        {
            await base.Init(initData);
            // Selections from the search page land here; a null selection is ignored, and the
            // subscription is removed only after a direct submit succeeds.
            _messagingCenter.Subscribe<LocationSearchViewModel, GeoCodeLocation>(this, "LocationSelected", (sender, arg) => {
                if (arg != null)
                {
                    ApplyLocation(arg, true);
                }
            });
            // Navigation data of any other type leaves customerServiceRequest as it was.
            if (initData.Data is NsdCustomerServiceRequest)
            {
                customerServiceRequest = initData.Data as NsdCustomerServiceRequest;
            }
            // The startup fix is applied without touching the text, so LocationText goes to the
            // search prompt below; it leaves the prompt only when a location is applied with
            // updateText true.
            _currentLocation = await LoadCurrentLocationByGPS();
            if (_currentLocation != null)
            {
                ApplyLocation(_currentLocation, false);
            }
            LocationText = AppResources.RoadSideDropOffSearch;
        }
        public async Task<GeoCodeLocation> LoadCurrentLocationByGPS()
        {
            try
            {
                // The location request is cancelled after 5 seconds.
                var tokenSource = new CancellationTokenSource();
                tokenSource.CancelAfter(TimeSpan.FromSeconds(5));
                var loc = await _essentials.GetCurrentLocation(tokenSource);

                // A null fix shows the unknown-location popup, while a thrown exception returns
                // null silently; both give callers null.
                if (loc == null)
                {
                    await NotifyUnknownLocation();
                    return null;
                }
                else
                    return new GeoCodeLocation("", "", loc.Latitude, loc.Longitude, "", 0, 0, global::Services.Models.DistanceUOM.Miles);
            }
            catch
            {
                return null;
            }
        }
        public async Task SetCurrentLocationByGPS()
        {
            var gpsLocation = await LoadCurrentLocationByGPS();
            // A failed lookup passes null, which ApplyLocation ignores, so the previous location
            // stays on screen and in the request.
            ApplyLocation(gpsLocation, true);
        }
        /// <summary>
        /// Work runs on the main thread because it sets bound properties, so callers return before
        /// the location is stored; updateText false keeps the current text.
        /// </summary>
        public void ApplyLocation(GeoCodeLocation loc, bool updateText = true)
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(() => {
                    if (loc == null)
                    {
                        return;
                    }
                    _currentLocation = loc;
                    _messagingCenter.Send<RoadSideDropOffViewModel, GeoCodeLocation>(this, "LocationUpdateDropOff", loc);
                    if (updateText)
                    {
                        LocationText = loc.MainText;
                    }
                });
            }
            catch (Exception e)
            {
                LoggingService.LogException(e);
            }
        }

        /// <summary>
        /// Pushes LocationSearchViewModel at most once until ViewIsAppearing resets the flag; its
        /// result comes back through the "LocationSelected" subscription.
        /// </summary>
        public void OpenPlaceSearchPage()
        {
            if (!searchOpen)
            {
                searchOpen = true;
                _navigationService.PushViewModel<LocationSearchViewModel>();
            }
        }

        public override void ViewIsAppearing(object sender, EventArgs e)
        {
            searchOpen = false;
            LoggingService.LogEvent(LogEventNames.Roadside_Drop_Off_Screen_View);
        }

        /// <summary>
        /// A missing location counts as valid; otherwise the distance from the service location is
        /// measured in miles.
        /// </summary>
        private bool IsDistanceValid()
        {
            if (_currentLocation == null)
            {
                return true;
            }
            // The breakdown coordinates are stored as invariant-culture strings; double.Parse reads
            // them the same way and throws on values it cannot read.
            var targetLocation = new Microsoft.Maui.Devices.Sensors.Location(double.Parse(customerServiceRequest.ServiceLocation.Latitude, CultureInfo.InvariantCulture), double.Parse(customerServiceRequest.ServiceLocation.Longitude, CultureInfo.InvariantCulture));
            var userLocation = new Microsoft.Maui.Devices.Sensors.Location(_currentLocation.Latitude, _currentLocation.Longitude);

            double distanceInMiles = Microsoft.Maui.Devices.Sensors.Location.CalculateDistance(targetLocation, userLocation, Microsoft.Maui.Devices.Sensors.DistanceUnits.Miles);
            Console.WriteLine("Distance in Miles: " + distanceInMiles);

            // The bound is strict, so 14.9 miles passes, while exactly 15 sends the user to the
            // out-of-range screen.
            return distanceInMiles < 15 ? true : false;
        }
        private async Task ConfirmLocation()
        {
            if (!IsDistanceValid())
            {
                // Nothing is written to the request when the distance check fails.
                await _navigationService.PushViewModel<RoadSideDropPNonHappyPathViewModel>(true, false, false);
                return;
            }
            // The flag is read once and chooses both the required-field check and the
            // forward-or-submit branch.
            var roadsideDay2 = await _featureManager.IsEnabledAsync("RoadsideDay2");
            if(roadsideDay2)
            {
                // Both an empty text and the untouched search prompt count as no location chosen,
                // so the request stays unchanged.
                if (string.IsNullOrEmpty(LocationText) || LocationText.Equals(AppResources.RoadSideDropOffSearch))
                {
                    await _popupHelper.ShowPopup(new PopUpConfigModel
                    {
                        Title = "Roadside Assistance",
                        Description = "Drop off location field is required.",
                        DescriptionTextType = TextType.Text,
                        ButtonMode = Constants.PopUpButtonMode.OneButton,
                        AcceptAction = new Action(() =>
                        {
                            HidePopup();
                        }),
                        AcceptButtonTitle = "Ok",
                        AllowBackgroundTapToClose = true
                    }).ConfigureAwait(false);
                    return; // Stop execution if the location text is empty
                }
            }
            if(roadsideDay2)
            {
                // Only coordinates are set here; the request goes to DriverContactInfoViewModel,
                // and an empty location becomes empty strings.
                customerServiceRequest.DropOffLocation = new NsdDropOffLocation
                {
                    Longitude = _currentLocation == null ? string.Empty : _currentLocation.Longitude.ToString(CultureInfo.InvariantCulture),
                    Latitude = _currentLocation == null ? string.Empty : _currentLocation.Latitude.ToString(CultureInfo.InvariantCulture),
                };
                await _navigationService.PushViewModel<DriverContactInfoViewModel>(customerServiceRequest, true, false, false);
                return;
            }
            // The submit path fills the contact name by joining first and last name with a space.
            customerServiceRequest.DropOffLocation = new NsdDropOffLocation
            {
                Longitude = _currentLocation == null ? string.Empty : _currentLocation.Longitude.ToString(CultureInfo.InvariantCulture),
                Latitude = _currentLocation == null ? string.Empty : _currentLocation.Latitude.ToString(CultureInfo.InvariantCulture),
                Name = customerServiceRequest.CustomerInfo.FirstName + " " + customerServiceRequest.CustomerInfo.LastName,
                Phone = customerServiceRequest.CustomerInfo.Phone
            };
            // This popup has no buttons and stays up while the request is submitted; each outcome
            // below calls HidePopup.
            await _popupHelper.ShowPopup(new PopUpConfigModel
            {
                Title = AppResources.RoadSideMapHelpWay,
                Description = AppResources.RoadSideMapHelpWayBody,
                DescriptionTextType = TextType.Text,
                ButtonMode = Constants.PopUpButtonMode.NoButtons,
                AllowBackgroundTapToClose = true
            });

            var response = await _roadSideService.SubmitCustomerRequest(customerServiceRequest);
            if (response.Successful)
            {
                // After success, later selections from the search page no longer reach this view
                // model.
                _messagingCenter.UnSubscribe<LocationSearchViewModel, GeoCodeLocation>(this, "LocationSelected");
                // Hiding the popup, logging and navigating run on the main thread, and the
                // confirmation screen gets the response value.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    HidePopup();
                    var data = new Dictionary<string, string>() { { "FromPage", "Roadside Drop-off Location Page" } };
                    LoggingService.LogEvent(LogEventNames.Roadside_Continue, data);
                    await _navigationService.PushViewModel<RoadSideConfirmDropViewModel>(response.Value);
                });
            }
            else
            {
                // The drop-off stays on the request after a failure, so confirming again resubmits
                // it.
                HidePopup();
                await _popupHelper.ShowPopup(new PopUpConfigModel
                {
                    Title = "Error Occured",
                    Description = "An Unexpected Error Occured Please Try Again Later",
                    DescriptionTextType = TextType.Text,
                    ButtonMode = Constants.PopUpButtonMode.OneButton,
                    AcceptAction = new Action(() =>
                    {
                        HidePopup();
                    }),
                    AcceptButtonTitle = "Ok",
                    AllowBackgroundTapToClose = true
                }).ConfigureAwait(false);
            }

        }
        /// <summary>
        /// Shown only when the GPS read returns no location, not when it throws.
        /// </summary>
        private async Task NotifyUnknownLocation()
        {
            await _popupHelper.ShowPopup(new PopUpConfigModel
            {
                Title = AppResources.RoadSideMapLocationUnknown,
                Description = AppResources.RoadSideMapLocationUnknownBody,
                DescriptionTextType = TextType.Text,
                ButtonMode = PopUpButtonMode.OneButton,
                AcceptAction = new Action(() => { HidePopup(); }),
                AcceptButtonTitle = "OK",
                AllowBackgroundTapToClose = true
            }
            );
        }
    }

}
