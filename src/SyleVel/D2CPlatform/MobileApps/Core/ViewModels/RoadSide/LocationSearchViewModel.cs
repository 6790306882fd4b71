/*
 * Searches places by text and returns the one the user picks. Setting PickupText runs
 * GetPlacesCommand. GetPlacesByName queries the geocode service, adds each place's distance from
 * the last known device location, and publishes the list sorted by distance to Places. Setting
 * PlaceSelected runs GetPlaceDetailCommand; GetPlacesDetail loads full details, sends them in a
 * "LocationSelected" message and pops this page.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.ApplicationModel.Communication;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Services.Models;
using System.Windows.Input;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

public class LocationSearchViewModel : PolicyBaseViewModel
{
    #region --Declarations--
    public ICommand GetPlacesCommand { get; set; }
    public ICommand GetPlaceDetailCommand { get; set; }
    /// <summary>
    /// Both services are resolved through Service&lt;T&gt;() in the constructor, not taken from the
    /// injected parameters.
    /// </summary>
    public readonly IGeoCode _geoCodeService;
    private readonly IMessagingCenterWrapper _messagingCenter;
    private GeoCodeLocation _placeSelected;
    private string _pickupText;

    [Reactive] public List<GeoCodeLocation> Places { get; set; }


    #endregion

    #region --Constructor(s)--
    public LocationSearchViewModel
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
        _geoCodeService = Service<IGeoCode>();
        _messagingCenter = Service<IMessagingCenterWrapper>();
        // Command runs the async lambdas without awaiting them, so Execute returns before a search
        // or detail load finishes and several searches can overlap.
        GetPlacesCommand = new Command<string>(async (param) => await GetPlacesByName(param));
        GetPlaceDetailCommand = new Command<GeoCodeLocation>(async (param) => await GetPlacesDetail(param));
    }

    public override void ViewIsAppearing(object sender, EventArgs e)
    {
        LoggingService.LogEvent(LogEventNames.Roadside_Location_Search_Screen_View);
    }

    public GeoCodeLocation PlaceSelected
    {
        get => _placeSelected;
        set
        {
            // Selecting the place that is already selected does nothing. A new value, including
            // null, runs the detail command, and GetPlacesDetail ignores null.
            if (Equals(_placeSelected, value))
                return;
               
            _placeSelected = value;
            this.RaisePropertyChanged();
            GetPlaceDetailCommand.Execute(value);
        }
    }

    public string PickupText
    {
        get => _pickupText;
        set
        {
            if (string.Equals(_pickupText, value, StringComparison.Ordinal))
                return;

            _pickupText = value;
            this.RaisePropertyChanged();

            // Each text change starts a new search with no debounce; a search whose text has since
            // changed drops its results, so an older, slower search cannot overwrite newer ones.
            GetPlacesCommand.Execute(value);
        }
    }

    #endregion

    #region --Methods--
    public async Task GetPlacesByName(string placeText)
    {
        // Empty or null text starts no search and leaves the current Places list as it is.
        if (string.IsNullOrEmpty(placeText))
            return;
        var result = await _geoCodeService.SearchNearby(placeText);
        List<GeoCodeLocation> placeResult = result.Locations;
        // Acquire users last know coordinates
        Location userLocation = await Microsoft.Maui.Devices.Sensors.Geolocation.GetLastKnownLocationAsync();

        // Get updated data including distance from user to each retreived location
        foreach (GeoCodeLocation location in placeResult)
        {
            // Without a last known location no distance can be measured: the places keep the
            // search's order and show no distance.
            if (userLocation == null) break;
            // Straight-line distance in miles between the device and the place's coordinates.
            var distanceInMiles = Location.CalculateDistance(userLocation, new Location(location.Latitude, location.Longitude), DistanceUnits.Miles);
            // Rounded to two decimals for display, so 3.14159 becomes "3.14 mi". The unrounded
            // value is kept for sorting.
            location.DistanceString = $"{Math.Round(distanceInMiles, 2)} mi"; // For displaying on frontend
            location.DistanceNumber = distanceInMiles; // For sorting purposes
        }
        // A null or empty result also leaves Places unchanged.
        if (placeResult != null && placeResult.Count > 0 && placeText == PickupText)
        {
            // Sort by closest place distance to user
            var locList = placeResult.OrderBy(c => c.DistanceNumber);
            Places = new(locList);
        }   
    }

    public async Task GetPlacesDetail(GeoCodeLocation loc)
    {
        // A null selection is ignored.
        if (loc == null) return;
        var detailedLocation = await _geoCodeService.LoadDetails(loc);
        // When no details come back, no message is sent and the page stays open.
        if (detailedLocation != null)
        {
            // Receivers must subscribe with this sender type, the GeoCodeLocation argument type
            // and the "LocationSelected" key to get the detailed location before the page is
            // popped.
            _messagingCenter.Send<LocationSearchViewModel, GeoCodeLocation>(this, "LocationSelected", detailedLocation);
            await _navigationService.PopViewModel();

        }
        
    }
    #endregion
}
