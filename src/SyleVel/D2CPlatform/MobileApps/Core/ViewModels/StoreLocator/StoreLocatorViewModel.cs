/*
 * Shows the stores near the device and lets the user call a store, get driving directions or close
 * the page. Init calls LoadPageData, which reads the current location within five seconds and
 * fetches all stores. The store locator service then turns the location and the list into the
 * displayed collection. If no stores result, the empty view shows a configured message; any
 * exception puts the page into its error state, from which PageRetryCommand repeats the load.
 * Directions are handed to the store locator service, and Done pops back to the previous page.
 */
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.Maui.Services;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.StoreLocator;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.StoreLocator
{
    public class StoreLocatorViewModel : PolicyBaseViewModel
    {
        private readonly IStoreService _storeService;
        private readonly IStoreLocatorService _storeLocatorService;
        private readonly IEssentialsWrapper _essentials;
        private ReactiveCommand<StoreModel, Unit> _getDirectionsCommand;
        private ReactiveCommand<Unit, Unit> _doneCommand;
        private ReactiveCommand<string, Unit> _callCommand;
        private bool _showEmptyViewMessage;
        private string _emptyViewTitle;
        private ObservableCollection<StoreModel> _storeLocations;

        public StoreLocatorViewModel(ILoggingService l,
                                     IEssentialsWrapper essentials,
                                     IPopUpHelper p,
                                     INavigationService n,
                                     IMessagingCenterWrapper m,
                                     IConnectivityChecks c,
                                     IDCardService idc)
            : base(l, essentials, p, n, m, c, idc)
        {
            // This title shows while the first load runs. LoadPageData replaces it with the
            // configured not-found message when no stores come back.
            EmptyViewTitle = AppResources.PageContentWordsFindingLocations;
            _storeLocatorService = this.Service<IStoreLocatorService>();
            _storeService = this.Service<IStoreService>();
            _essentials = essentials;
            Title = AppResources.PageContentWordsFindaStore;

            // Each tapped store is passed to the store locator service to open directions.
            GetDirectionsCommand = ReactiveCommand.CreateFromTask<StoreModel>(_storeLocatorService.ExecuteGetDirectionsCommand);
            DoneCommand = ReactiveCommand.CreateFromTask(ReturnToPreviousView);
            // Exceptions from popping the page are logged as fatal instead of going unobserved.
            _ = DoneCommand.ThrownExceptions.Subscribe(exception => LoggingService.LogException(exception, isFatal: true));

            // Reruns the whole load, including the location lookup, after the page has shown its
            // error state.
            PageRetryCommand = new Command(async () => await LoadPageData());
            // The bound string is passed unchanged to the phone-call wrapper.
            CallCommand = ReactiveCommand.Create<string>(str => { _essentials.PlacePhoneCall(str); });
        }

        [Reactive]
        public bool ShowEmptyViewMessage
        {
            get => _showEmptyViewMessage;
            set
            {
                if (_showEmptyViewMessage == value) return;
                this.RaiseAndSetIfChanged(ref _showEmptyViewMessage, value);
                this.RaisePropertyChanged(nameof(ShowEmptyViewMessage));
            }
        }

        [Reactive]
        public string EmptyViewTitle
        {
            get => _emptyViewTitle;
            set
            {
                // The comparison is ordinal, so titles that differ only in letter case count as a
                // change.
                if (string.Equals(_emptyViewTitle, value, StringComparison.Ordinal)) return;
                this.RaiseAndSetIfChanged(ref _emptyViewTitle, value);
                this.RaisePropertyChanged(nameof(EmptyViewTitle));
            }
        }

        [Reactive]
        public ObservableCollection<StoreModel> StoreLocations
        {
            get => _storeLocations;
            set
            {
                if (Equals(_storeLocations, value)) return;
                this.RaiseAndSetIfChanged(ref _storeLocations, value);
                this.RaisePropertyChanged(nameof(StoreLocations));
            }
        }

        public ReactiveCommand<StoreModel, Unit> GetDirectionsCommand
        {
            get => _getDirectionsCommand;
            set
            {
                if (Equals(_getDirectionsCommand, value)) { return; }

                _getDirectionsCommand = value;
                this.RaisePropertyChanged();
            }
        }

        public ReactiveCommand<Unit, Unit> DoneCommand
        {
            get => _doneCommand;
            set
            {
                if (Equals(_doneCommand, value)) { return; }

                _doneCommand = value;
                this.RaisePropertyChanged();
            }
        }

        public Command PageRetryCommand
        {
            get;
        }

        public ReactiveCommand<string, Unit> CallCommand
        {
            get => _callCommand;
            set
            {
                if (Equals(_callCommand, value)) return;
                _callCommand = value;
                this.RaisePropertyChanged();
            }
        }

        public override async Task Init(NavModel initData)
        {
            await base.Init(initData);
            await LoadPageData();
        }

        private async Task LoadPageData()
        {
            try
            {
                PageState = LayoutState.Loading;
                // The token source cancels the location request after five seconds and is disposed
                // when the method exits.
                using var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                var currentLocation = await _essentials.GetCurrentLocation(tokenSource);

                // A null location skips the store fetch and leaves StoreLocations as it was. On
                // the first load it is still null, which leads to the empty message below.
                if (currentLocation != null)
                {
                    var storeList = await _storeService.GetStoresAsync();
                    StoreLocations = _storeLocatorService.GetStoreLocations(currentLocation, storeList);
                }

                // This covers both a missing location and a location with no nearby stores. For
                // example, an empty collection from the service still shows the message, and the
                // page state still ends as None.
                if (StoreLocations is null || !StoreLocations.Any())
                {
                    EmptyViewTitle = App.Settings.StoreNotFoundErrorMessage;
                    ShowEmptyViewMessage = true;
                }
                PageState = LayoutState.None;
            }
            catch (Exception)
            {
                // Any failure in the location lookup, the fetch or the mapping lands here and
                // shows the error layout instead of the empty message.
                PageState = LayoutState.Error;
            }
        }

        private async Task ReturnToPreviousView()
        {
            await _navigationService.PopViewModel(true);
        }

        /// <summary>
        /// Geocodes the store's address text and opens the device map in driving mode at the first
        /// match, labelled with the store's name. No match opens nothing, and any exception,
        /// including a device without map support, ends the method without a message.
        /// </summary>
        private async Task ExecuteGetDirectionsCommand(StoreModel storeLocation)
        {
            try
            {
                var options = new MapLaunchOptions
                {
                    NavigationMode = NavigationMode.Driving,
                    Name = storeLocation.LocationName
                };

                var locations = await Geocoding.GetLocationsAsync(storeLocation.FriendlyAddress);
                if(locations != null && locations.Any())
                {
                    var location = locations.FirstOrDefault();
                    if(location != null)
                    {
                        Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                        await Map.OpenAsync(location, options);
                    }
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (Exception)
            {
            }
        }
    }
}
