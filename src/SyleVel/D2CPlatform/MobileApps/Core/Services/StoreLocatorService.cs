/*
 * Filters stores to those within MaxMiles of a location, ordered nearest first, and opens the
 * device map app with driving directions to a chosen store.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.StoreLocator;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Stores within reach of a location, nearest first, and driving directions to one.
    /// </summary>
    public class StoreLocatorService : IStoreLocatorService
    {
        /// <summary>
        /// Radius in miles; a store exactly 100 miles away is kept.
        /// </summary>
        private const double MaxMiles = 100;

        /// <summary>
        /// Null stores or Items give an empty collection. Distance is computed once per store and
        /// carried in a tuple, so filtering and ordering reuse it.
        /// </summary>
        public ObservableCollection<StoreModel> GetStoreLocations(Location currentLocation, ListResponse<StoreModel> stores)
            => new((stores?.Items ?? Enumerable.Empty<StoreModel>())
                .Select(s => (Store: s, Miles: Location.CalculateDistance(currentLocation, s.Latitude, s.Longitude, DistanceUnits.Miles)))
                .Where(x => x.Miles <= MaxMiles)
                .OrderBy(x => x.Miles)
                .Select(x => x.Store));

        public Task ExecuteGetDirectionsCommand(StoreModel store)
            => Map.Default.OpenAsync(store.Latitude, store.Longitude, new MapLaunchOptions
            {
                Name = store.LocationName,
                NavigationMode = NavigationMode.Driving
            });
    }
}
