// Stand-in for the phone's own apps behind MAUI Essentials: launcher, browser, dialer, clipboard, maps and web sign-in.
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Authentication;

namespace Stubs.Platform
{
    internal sealed class PhoneApps : ILauncher, IBrowser, IPhoneDialer, IClipboard, IMap, IWebAuthenticator
    {
        private string _clipboard;

        public bool IsSupported => Backend.Current.Device.CanDial;

        public bool HasText => !string.IsNullOrEmpty(_clipboard);

        public event EventHandler<EventArgs> ClipboardContentChanged;

        /// <summary>
        /// Says yes to every URI, where the real launcher checks for an app that can open it.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri) => Say($"open {uri}");

        public Task<bool> OpenAsync(OpenFileRequest request) => Say($"open file {request.File.FullPath}");

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);

        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => OpenAsync(uri);

        public void Open(string number)
        {
            if (!IsSupported)
            {
                throw new FeatureNotSupportedException("This phone has no dialer.");
            }
            Say($"dial {number}");
        }

        public Task SetTextAsync(string text)
        {
            _clipboard = text;
            Say($"clipboard {text}");
            ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task<string> GetTextAsync() => Task.FromResult(_clipboard);

        public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) =>
            Say($"map {options?.Name} at {latitude}, {longitude}");

        public Task OpenAsync(Placemark placemark, MapLaunchOptions options) =>
            Say($"map {options?.Name} at {placemark.FeatureName}, {placemark.Thoroughfare}");

        public async Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            await OpenAsync(latitude, longitude, options);
            return true;
        }

        public async Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            await OpenAsync(placemark, options);
            return true;
        }

        public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options) =>
            AuthenticateAsync(options, CancellationToken.None);

        /// <summary>
        /// Opens no browser and waits for no sign-in; the result comes straight from the callback
        /// URL and the token is ignored.
        /// </summary>
        public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options, CancellationToken cancellationToken)
        {
            Say($"web authenticate {options.Url}, back at {options.CallbackUrl}");
            return Task.FromResult(new WebAuthenticatorResult(options.CallbackUrl));
        }

        private static Task<bool> Say(string what)
        {
            Console.WriteLine($"[phone] {what}");
            return Task.FromResult(true);
        }
    }
}
