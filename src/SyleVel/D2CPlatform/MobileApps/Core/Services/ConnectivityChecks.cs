/*
 * Reports internet access from MAUI Connectivity. Between StartListening and StopListening, it
 * shows a one-button notice for each change event whose access is not Internet. Events that
 * restore the connection show nothing. A notice that is already open stays until the user taps OK.
 */
using Microsoft.Maui;
using Microsoft.Maui.Networking;
using SyleVel.D2CPlatform.MobileApps.Core.Constants;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Network state over MAUI Connectivity; while a page listens, losing the internet shows a
    /// notice.
    /// </summary>
    public class ConnectivityChecks : IConnectivityChecks
    {
        private readonly IPopUpHelper _popUpHelper;

        public ConnectivityChecks(IPopUpHelper popUpHelper)
        {
            _popUpHelper = popUpHelper;
        }

        /// <summary>
        /// True only for NetworkAccess.Internet. ConstrainedInternet, Local, None and Unknown all
        /// count as no connection.
        /// </summary>
        public bool HasNetworkConnection => Connectivity.Current.NetworkAccess == NetworkAccess.Internet;

        public void StartListening(bool disableTimeout)
        {
            // Removing before adding keeps a single handler, so calling StartListening twice still
            // gives one notice per change instead of two.
            Connectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
            Connectivity.Current.ConnectivityChanged += OnConnectivityChanged;
        }

        public void StopListening()
        {
            Connectivity.Current.ConnectivityChanged -= OnConnectivityChanged;
        }

        private void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess != NetworkAccess.Internet)
            {
                // The event handler is void, so the popup task is discarded rather than awaited.
                _ = _popUpHelper.ShowPopup(new PopUpConfigModel
                {
                    Title = "No Internet Connection",
                    Description = "Check your connection and try again.",
                    DescriptionTextType = TextType.Text,
                    ButtonMode = PopUpButtonMode.OneButton,
                    AcceptButtonTitle = AppResources.PageContentWordOK,
                    AcceptAction = _popUpHelper.HidePopup
                });
            }
        }
    }
}
