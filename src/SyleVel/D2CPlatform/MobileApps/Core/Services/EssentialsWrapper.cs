/*
 * Passes view-model requests for screen size, browser, phone dialer, clipboard and location
 * straight to the MAUI Essentials defaults. Only the dialer call adds checks of its own.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// The device features the view models use, over MAUI Essentials.
    /// </summary>
    public class EssentialsWrapper : IEssentialsWrapper
    {
        public double ScreenHeight
        {
            get
            {
                var display = DeviceDisplay.Current.MainDisplayInfo;
                // Dividing pixels by density gives device-independent units, so 2400 px at density
                // 3 is 800.
                return display.Height / display.Density;
            }
        }

        public Task OpenBrowser(Uri uri) => Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        /// <summary>
        /// Returns false for a blank number, for an unsupported dialer, or when the dialer throws
        /// FeatureNotSupportedException. Any other exception reaches the caller.
        /// </summary>
        public bool PlacePhoneCall(string number)
        {
            if (string.IsNullOrWhiteSpace(number) || !PhoneDialer.Default.IsSupported)
            {
                return false;
            }

            try
            {
                PhoneDialer.Default.Open(number);
                return true;
            }
            catch (FeatureNotSupportedException)
            {
                return false;
            }
        }

        public Task SendToClipboard(string text) => Clipboard.Default.SetTextAsync(text);

        public Task<Location> GetCurrentLocation(CancellationTokenSource cts)
            => Geolocation.Default.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium), cts.Token);

        /// <summary>
        /// new Uri throws on a relative or malformed URL before any browser opens.
        /// </summary>
        public Task OpenEsign(string url) => OpenBrowser(new Uri(url));
    }
}
