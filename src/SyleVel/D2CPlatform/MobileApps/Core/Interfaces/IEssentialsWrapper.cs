using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Devices.Sensors;

namespace SyleVel.D2CPlatform.MobileApps.Core.Interfaces
{
    public interface IEssentialsWrapper
    {
        double ScreenHeight { get; }

        Task OpenBrowser(Uri uri);

        /// <summary>
        /// Returns false when the device cannot dial.
        /// </summary>
        bool PlacePhoneCall(string number);

        Task SendToClipboard(string text);

        /// <summary>
        /// Null when there is no fix.
        /// </summary>
        Task<Location> GetCurrentLocation(CancellationTokenSource cts);

        Task OpenEsign(string url);
    }
}
