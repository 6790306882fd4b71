using System;
using System.Collections.Generic;
using System.Linq;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.Extensions
{
    public static class VehicleExtensions
    {
        private static readonly string[] WatercraftTypes = { "BOAT", "WATERCRAFT", "PWC", "JETSKI" };

        /// <summary>
        /// Drops boats and other watercraft, which roadside assistance does not serve.
        /// </summary>
        public static IEnumerable<VehicleModel> FilterWatercraftVehicles(this IEnumerable<VehicleModel> vehicles)
        {
            return vehicles?.Where(v => !WatercraftTypes.Contains(v.Type?.ToUpperInvariant()));
        }
    }
}
