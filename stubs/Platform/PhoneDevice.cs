// Stand-in for the phone's own system behind MAUI Essentials: app info, GPS, geocoder and network (from the backend data's device section), screen, storage.
// A connectivity listener that joins after the network changed (Online in the data) hears of the change at once.
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;

namespace Stubs.Platform
{
    internal sealed class PhoneDevice : IAppInfo, IGeolocation, IGeocoding, IConnectivity, IDeviceDisplay, IFileSystem
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "headless-phone");
        private NetworkAccess _reported = NetworkAccess.Internet;

        public string PackageName => "com.example.app";

        public string Name => "App";

        public string VersionString => "1.0.0";

        public Version Version => new Version(1, 0, 0);

        public string BuildString => "1";

        public AppTheme RequestedTheme => AppTheme.Light;

        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;

        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        public bool IsListeningForeground { get; private set; }

        public bool IsEnabled => true;

        public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.Cellular };

        public NetworkAccess NetworkAccess => Backend.Current.Device.Online ? NetworkAccess.Internet : NetworkAccess.None;

        public bool KeepScreenOn { get; set; }

        public DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2400, 3, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);

        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(Root, "cache")).FullName;

        public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(Root, "data")).FullName;

        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged;

        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }

        /// <summary>
        /// The handler is not kept, so later changes reach no one; MAUI raises the event on each
        /// change.
        /// </summary>
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (NetworkAccess != _reported)
                {
                    _reported = NetworkAccess;
                    value(this, new ConnectivityChangedEventArgs(_reported, ConnectionProfiles));
                }
            }
            remove { }
        }

        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }

        public void ShowSettingsUI() => Console.WriteLine("[phone] app settings");

        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Position());

        public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Position());

        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request)
        {
            IsListeningForeground = true;
            // Raises LocationChanged once, unlike the real service, which repeats it as the phone
            // moves.
            LocationChanged?.Invoke(this, new GeolocationLocationChangedEventArgs(Position()));
            return Task.FromResult(true);
        }

        public void StopListeningForeground() => IsListeningForeground = false;

        /// <summary>
        /// Matches places whose name or address holds the text in any case; an empty address gives
        /// no locations.
        /// </summary>
        public Task<IEnumerable<Location>> GetLocationsAsync(string address) => Task.FromResult(Backend.Current.Device.Places
            .Where(p => Contains(p.Name, address) || Contains(p.Address, address))
            .Select(p => new Location(p.Latitude, p.Longitude)).ToList().AsEnumerable());

        public Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            var here = new Location(latitude, longitude);
            // Gives the nearest place however far away, or nothing when Places is empty.
            var place = Backend.Current.Device.Places
                .OrderBy(p => Location.CalculateDistance(here, new Location(p.Latitude, p.Longitude), DistanceUnits.Kilometers))
                .FirstOrDefault();
            var placemarks = place == null ? new List<Placemark>() : new List<Placemark>
            {
                new Placemark { FeatureName = place.Name, Thoroughfare = place.Address, Location = new Location(place.Latitude, place.Longitude) }
            };
            return Task.FromResult(placemarks.AsEnumerable());
        }

        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) =>
            Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));

        /// <summary>
        /// With location off this gives null, where MAUI's GetLocationAsync throws
        /// FeatureNotEnabledException.
        /// </summary>
        private static Location Position() => Backend.Current.Device.LocationOn
            ? new Location(Backend.Current.Device.Latitude, Backend.Current.Device.Longitude) { Timestamp = DateTimeOffset.Now }
            : null;

        private static bool Contains(string text, string part) =>
            text != null && !string.IsNullOrEmpty(part) && text.Contains(part, StringComparison.OrdinalIgnoreCase);
    }
}
