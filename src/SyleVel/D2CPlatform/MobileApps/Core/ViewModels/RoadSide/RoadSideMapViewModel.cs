/*
 * Drives the roadside-assistance location step. Init takes a service request, fills a location
 * from a five-second GPS read, and takes places sent by the search page over the messaging center.
 * All location sources go through ApplyLocation into _currentLocation, which ConfirmLocation
 * reads. On confirm, the notes and coordinates are written into the request. The request is then
 * passed to the drop-off or driver-contact page, or submitted here, depending on the service name
 * and the RoadsideDay2 flag. The search subscription is dropped on confirm and set up again each
 * time the page appears.
 */
using SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;
using SyleVel.D2CPlatform.Shared.Client.Features.RoadSideAssistance;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Services.Adapters;
using Services.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.Shared.Client;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using System.Runtime;
using Microsoft.Maui.Platform;
using System.Timers;
using CommunityToolkit.Mvvm.Input;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide
{
    public class RoadSideMapViewModel : PolicyBaseViewModel
    {
        #region Properties

        public ReactiveCommand<Unit, Unit> ConfirmLocationCommand
        {
            get => _ConfirmLocationCommand;
            set
            {
                if (Equals(_ConfirmLocationCommand, value))
                {
                    return;
                }

                _ConfirmLocationCommand = value;
                this.RaisePropertyChanged(nameof(ConfirmLocationCommand));
            }
        }

        public ReactiveCommand<Unit, Unit> LocationEntryTapped
        {
            get => _LocationEntryTapped;
            set
            {
                if (Equals(_LocationEntryTapped, value))
                {
                    return;
                }

                _LocationEntryTapped = value;
                this.RaisePropertyChanged(nameof(LocationEntryTapped));
            }
        }

        [Reactive]
        public string LocationText
        {
            get => _LocationText;
            set
            {
                if (string.Equals(_LocationText, value))
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _LocationText, value);
                this.RaisePropertyChanged(nameof(LocationText));
            }
        }

        [Reactive]
        public string DriverNote
        {
            get => _DriverNote;
            set
            {
                if (string.Equals(_DriverNote, value))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _DriverNote, value);
                this.RaisePropertyChanged(nameof(DriverNote));
            }
        }

        public double ScreenHeight
        {
            // Display height in pixels divided by density gives device-independent units, and 55%
            // of that is returned; e.g. 2400 px at density 3 is 800 units, so 440.
            get => (DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density) * 0.55;
        }
        #endregion Properties

        /// <summary>
        /// Stays null unless Init receives an NsdCustomerServiceRequest. ConfirmLocation writes
        /// into it without a null check, so Init with such data must run before any confirm.
        /// </summary>
        private NsdCustomerServiceRequest customerServiceRequest = null;
        private readonly IRoadSideService _roadSideService;
        public RoadSideMapViewModel(ILoggingService l,
            IEssentialsWrapper essentials,
            IPopUpHelper p,
            INavigationService n,
            IMessagingCenterWrapper m,
            IConnectivityChecks c,
            IDCardService idc) : base(l, essentials, p, n, m, c, idc)
        {
            Title = AppResources.RoadSideAssistanceTitle;
            _messagingCenter = Service<IMessagingCenterWrapper>();
            // ReactiveUI commands report CanExecute false while their task runs, so a second tap
            // on confirm or on the location entry does not start an overlapping run.
            ConfirmLocationCommand = ReactiveCommand.CreateFromTask(ConfirmLocation);
            LocationEntryTapped = ReactiveCommand.CreateFromTask(SetCurrentLocationByGPS);
            _roadSideService = Service<IRoadSideService>();
        }

        public override async Task Init(NavModel initData)
        {
            await base.Init(initData);

            if (initData.Data is NsdCustomerServiceRequest)
            {
                customerServiceRequest = initData.Data as NsdCustomerServiceRequest;
            }

            SubscribeToLocationSelected();
            // The subscription is set up before the GPS read, so a place picked during the GPS
            // wait is applied. A GPS fix that arrives after it still overwrites it, since both go
            // through ApplyLocation.
            _currentLocation = await LoadCurrentLocationByGPS();
            if (_currentLocation != null)
                ApplyLocation(_currentLocation, true);
        }

        private void SubscribeToLocationSelected()
        {
            // Only places sent by LocationSearchViewModel under "LocationSelected" arrive here.
            // Null places are dropped, and others show their MainText because useCurrentLocation
            // stays false.
            _messagingCenter.Subscribe<LocationSearchViewModel, GeoCodeLocation>(this, "LocationSelected", (sender, loc) =>
            {
                if (loc != null)
                    ApplyLocation(loc);
            });
        }

        public override void ViewIsAppearing(object sender, EventArgs e)
        {
            // Cleared so OpenPlaceSearchPage can push the search page again after the user comes
            // back from it.
            searchOpen = false;
            // Confirming drops the search subscription; it is taken up again (once) whenever this
            // page shows, e.g. back from the next screen or after a failed submit.
            _messagingCenter.UnSubscribe<LocationSearchViewModel, GeoCodeLocation>(this, "LocationSelected");
            SubscribeToLocationSelected();
            LoggingService.LogEvent(LogEventNames.Roadside_Location_Screen_View, incAdalToken: true);
        }

        public override void ViewIsDisappearing(object sender, EventArgs e)
        {
            // The search subscription is kept while ViewModelPopping is false, so results from a
            // search page pushed over this one still arrive. It is removed only when this view
            // model is popped.
            if (ViewModelPopping)
            {
                _messagingCenter.UnSubscribe<LocationSearchViewModel, GeoCodeLocation>(this, "LocationSelected");
            }

            _messagingCenter.UnSubscribe<RoadSideMapViewModel, GeoCodeLocation>(this, "LocationUpdate");
        }

        public async Task<GeoCodeLocation> LoadCurrentLocationByGPS()
        {
            try
            {
                // The GPS read is cancelled after five seconds. A cancellation or any other
                // exception goes to the catch and returns null without a popup, whereas a null fix
                // shows the unknown-location popup.
                var gpsLocationCancel = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                var currentLocation = await _essentials.GetCurrentLocation(gpsLocationCancel);
                if (currentLocation == null)
                {
                    await NotifyUnknownLocation();
                    return null;
                }
                // Only latitude and longitude come from the fix; the text fields are empty and the
                // numeric ones zero.
                return new GeoCodeLocation("", "", currentLocation.Latitude, currentLocation.Longitude, "", 0, 0, DistanceUOM.Miles);
            }
            catch
            {
                return null; //Permission might be denied... there is no need to go further
            }
        }

        public async Task SetCurrentLocationByGPS()
        {
            var gpsLocation = await LoadCurrentLocationByGPS();
            // A null result is still passed on. ApplyLocation ignores it, so the previous location
            // and text stay as they were.
            ApplyLocation(gpsLocation, true);
        }

        public void ApplyLocation(GeoCodeLocation loc, bool useCurrentLocation = false)
        {
            try
            {
                // The update is queued to the main thread, so GPS code and messaging callbacks can
                // call this from any thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (loc == null)
                    {
                        return;
                    }
                    _currentLocation = loc;

                    // Every applied location, whether from GPS or search, is broadcast under
                    // "LocationUpdate" with this view model as sender before the text changes.
                    _messagingCenter.Send(this, "LocationUpdate", loc);

                    // A GPS fix shows the fixed text "Current Location"; a searched place shows
                    // its MainText.
                    LocationText = useCurrentLocation ? "Current Location" : loc.MainText;
                });
            }
            catch
            {
            }
        }

        public void OpenPlaceSearchPage()
        {
            // The flag stops repeated taps from pushing several search pages, and ViewIsAppearing
            // clears it. The push is not awaited, so this method returns at once.
            if (!searchOpen)
            {
                searchOpen = true;
                _ = _navigationService.PushViewModel<LocationSearchViewModel>(true);
            }
        }



        private async Task ConfirmLocation()
        {
            // Without a GPS fix or a place from search there is nothing to submit yet.
            if (_currentLocation == null)
            {
                await NotifyUnknownLocation();
                return;
            }

            // Once confirmed, later search results (from the next screens) must no longer change
            // the location being submitted, until this page shows again.
            _messagingCenter.UnSubscribe<LocationSearchViewModel, GeoCodeLocation>(this, "LocationSelected");

            // A null or empty DriverNote is stored as an empty string, so Notes is never null
            // after this line.
            customerServiceRequest.Service.Notes = !string.IsNullOrEmpty(DriverNote) ? DriverNote : string.Empty;

            if (!string.IsNullOrEmpty(customerServiceRequest.Service.Notes))
            {
                LoggingService.LogEvent(LogEventNames.Roadside_Notes_Added, incAdalToken: true);
            }

            // The flag decides both how much of ServiceLocation is filled and which route is taken
            // below.
            var isRoadsideDay2Enabled = await _featureManager.IsEnabledAsync("RoadsideDay2");

            if (isRoadsideDay2Enabled)
            {
                // With the flag on, only coordinates are sent. Invariant culture keeps '.' as the
                // decimal mark, so 41.5 is never written as "41,5" on devices set to a comma
                // locale.
                customerServiceRequest.ServiceLocation = new NsdServiceLocation()
                {
                    Longitude = _currentLocation.Longitude.ToString(CultureInfo.InvariantCulture),
                    Latitude = _currentLocation.Latitude.ToString(CultureInfo.InvariantCulture)
                };

            }
            else
            {

                // With the flag off, the customer's name and phone from CustomerInfo are added to
                // the coordinates. The name is first and last name joined by a space.
                customerServiceRequest.ServiceLocation = new NsdServiceLocation()
                {
                    Longitude = _currentLocation.Longitude.ToString(CultureInfo.InvariantCulture),
                    Latitude = _currentLocation.Latitude.ToString(CultureInfo.InvariantCulture),
                    Name = customerServiceRequest.CustomerInfo.FirstName + " " + customerServiceRequest.CustomerInfo.LastName,
                    Phone = customerServiceRequest.CustomerInfo.Phone
                };
            }

            Dictionary<string, string> logDetails = new Dictionary<string, string>() { { "FromPage", "Roadside Location Page" } };
            LoggingService.LogEvent(LogEventNames.Roadside_Continue, logDetails, incAdalToken: true);
            // Routing uses case-sensitive name checks. "FB" always goes to drop-off. With the flag
            // on, "LDT" also goes to drop-off and any other name goes to driver contact. With the
            // flag off, anything but "FB" is submitted here, e.g. "LDT" with the flag off.
            if (customerServiceRequest.Service.Name.Equals("FB") || isRoadsideDay2Enabled)
            {
                if (customerServiceRequest.Service.Name.Equals("FB") || customerServiceRequest.Service.Name.Equals("LDT"))
                {
                    await _navigationService.PushViewModel<RoadSideDropOffViewModel>(customerServiceRequest, true);
                }
                else
                {
                    await _navigationService.PushViewModel<DriverContactInfoViewModel>(customerServiceRequest, true);
                }

            }
            else
            {
                // A waiting popup without buttons stays up while the request is submitted, unless
                // the user taps the background to close it.
                await _popupHelper.ShowPopup(new PopUpConfigModel()
                {
                    Title = AppResources.RoadSideMapHelpWay,
                    Description = AppResources.RoadSideMapHelpWayBody,
                    DescriptionTextType = TextType.Text,
                    ButtonMode = Constants.PopUpButtonMode.NoButtons,
                    AllowBackgroundTapToClose = true
                });
                var roadResponse = await _roadSideService.SubmitCustomerRequest(customerServiceRequest);

                if (!roadResponse.Successful)
                {
                    // The waiting popup is closed before the error popup opens. Returning leaves
                    // the user on this page with the chosen location kept.
                    HidePopup();

                    await _popupHelper.ShowPopup(new PopUpConfigModel()
                    {
                        Title = "Error Occured",
                        Description = "An Unexpected Error Occured Please Try Again Later",
                        DescriptionTextType = TextType.Text,
                        ButtonMode = Constants.PopUpButtonMode.OneButton,
                        AcceptAction = () => HidePopup(),
                        AcceptButtonTitle = "Ok",
                        AllowBackgroundTapToClose = true
                    }).ConfigureAwait(false);

                    return;
                }
                // Returning false makes this a one-shot timer. Four seconds after a successful
                // submit, the waiting popup closes and the confirmation page is pushed with the
                // response value, with that work queued to the main thread.
                Device.StartTimer(new TimeSpan(0, 0, 4), () =>
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        HidePopup();

                        await _navigationService.PushViewModel<RoadSideConfirmDropViewModel>(roadResponse.Value, true);
                    });

                    return false;
                });
            }


        }

        private async Task NotifyUnknownLocation()
        {
            // Used both when the GPS read finds no fix and when confirm is pressed with no
            // location; its single OK button only closes the popup.
            await _popupHelper.ShowPopup(new PopUpConfigModel()
            {
                Title = AppResources.RoadSideMapLocationUnknown,
                Description = AppResources.RoadSideMapLocationUnknownBody,
                DescriptionTextType = TextType.Text,
                ButtonMode = Constants.PopUpButtonMode.OneButton,
                AcceptAction = () => HidePopup(),
                AcceptButtonTitle = "OK",
                AllowBackgroundTapToClose = true
            });
        }

        #region Fields
        ReactiveCommand<Unit, Unit> _ConfirmLocationCommand;
        ReactiveCommand<Unit, Unit> _LocationEntryTapped;

        bool searchOpen = false;
        readonly IMessagingCenterWrapper _messagingCenter;
        /// <summary>
        /// Holds the last applied location: written by Init and ApplyLocation, read by
        /// ConfirmLocation, and null until a GPS fix or a searched place arrives.
        /// </summary>
        GeoCodeLocation _currentLocation;

        string _LocationText;

        string _DriverNote;

        #endregion Fields
    }
}
