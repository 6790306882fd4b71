using System.Threading.Tasks;
using Services.Models;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    public interface IGeoCode
    {
        Task<GeoCodeAutoCompleteResult> SearchNearby(string text);

        /// <summary>
        /// The place with its coordinates, or null.
        /// </summary>
        Task<GeoCodeLocation> LoadDetails(GeoCodeLocation place);
    }
}
