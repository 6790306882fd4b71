/*
 * Implements IGeoCode with MAUI Geocoding: SearchNearby geocodes the text and reverse-geocodes
 * each hit into a named place with a one-line address, while LoadDetails fills in coordinates for
 * a place that has none by geocoding its two texts.
 */
using Services.Models;
using SyleVel.D2CPlatform.MobileApps.Core.Services;

namespace Services.Adapters;

/// <summary>
/// Place search and details over MAUI Geocoding.
/// </summary>
public class GeoCodeAdapter : IGeoCode
{
    public async Task<GeoCodeAutoCompleteResult> SearchNearby(string text)
    {
        var places = new List<GeoCodeLocation>();
        foreach (var location in await Geocoding.Default.GetLocationsAsync(text) ?? Enumerable.Empty<Location>())
        {
            var mark = (await Geocoding.Default.GetPlacemarksAsync(location.Latitude, location.Longitude))?.FirstOrDefault();
            // Empty parts are dropped: "12", "Main St", "Springfield" and no area or postcode give
            // "12 Main St, Springfield"; with no placemark the address is empty.
            var address = string.Join(", ", new[] { $"{mark?.SubThoroughfare} {mark?.Thoroughfare}".Trim(), mark?.Locality, mark?.AdminArea, mark?.PostalCode }
                .Where(s => !string.IsNullOrEmpty(s)));
            places.Add(new GeoCodeLocation(mark?.FeatureName, address, location.Latitude, location.Longitude, $"{location.Latitude},{location.Longitude}"));
        }

        return new GeoCodeAutoCompleteResult(places.Count > 0 ? "OK" : "ZERO_RESULTS", places);
    }

    public async Task<GeoCodeLocation> LoadDetails(GeoCodeLocation place)
    {
        // A place at exactly 0,0 counts as having no coordinates; one that is not found gives
        // null.
        if (place.Latitude != 0 || place.Longitude != 0)
        {
            return place;
        }

        var location = (await Geocoding.Default.GetLocationsAsync($"{place.MainText} {place.SecondaryText}"))?.FirstOrDefault();
        if (location == null)
        {
            return null;
        }

        place.Latitude = location.Latitude;
        place.Longitude = location.Longitude;
        return place;
    }
}
