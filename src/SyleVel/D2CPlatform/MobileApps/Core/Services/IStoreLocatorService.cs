/*
 * Declares the store-locator contract: one member turns a service's store list and the device's
 * location into an ObservableCollection for binding, and the other acts on a single chosen store.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Maui.Devices.Sensors;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.StoreLocator;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    public interface IStoreLocatorService
    {
        /// <summary>
        /// The stores sorted by distance from the current location.
        /// </summary>
        ObservableCollection<StoreModel> GetStoreLocations(Location currentLocation, ListResponse<StoreModel> stores);

        /// <summary>
        /// Returns a plain Task with no result, so callers can only await it and learn nothing
        /// about whether it succeeded.
        /// </summary>
        Task ExecuteGetDirectionsCommand(StoreModel store);
    }
}
