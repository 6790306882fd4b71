using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls;
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.Shared.Client.Features.StoreLocator;
using ReactiveUI;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using ReactiveUI.Fody.Helpers;
using Microsoft.Maui.Devices.Sensors;
using SyleVel.D2CPlatform.Maui;


namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;

/// <summary>
/// Plain data holder with a title and a day number; nothing in this class uses it.
/// </summary>
public class DraftDates
{
    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>
    /// The title.
    /// </value>
    public string? Title { get; set; }
    /// <summary>
    /// Gets or sets the day.
    /// </summary>
    /// <value>
    /// The day.
    /// </value>
    public int Day { get; set; }
}

/// <summary>
/// Handles logic for <see cref="Views.Payments.PaymentStoreLocatorView"/>
/// </summary>
/// <seealso cref="SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments.PaymentBaseViewModel" />
public class PaymentStoreLocatorViewModel : PaymentBaseViewModel
{
    #region Fields

    private readonly IStoreService _storeService;
    private readonly IEssentialsWrapper _essentials;
    private readonly IStoreLocatorService _storeLocatorService;
    private ReactiveCommand<StoreModel, Unit>? _getDirectionsCommand;
    private ReactiveCommand<Unit, Unit>? _doneCommand;
    private ObservableCollection<StoreModel>? _storeLocations;
    private bool _showEmptyViewMessage;
    private string? _emptyViewTitle;
    #endregion

    #region Constructor

    /// <summary>
    /// Constructor used in order to inject dependencies
    /// </summary>
    public PaymentStoreLocatorViewModel(
        ILoggingService l, IEssentialsWrapper essentials,
        IPopUpHelper p, INavigationService n, IMessagingCenterWrapper m,
        IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        // Shown while the first load runs; replaced only when no stores are found.
        EmptyViewTitle = "Finding locations near you";

        _storeService = Service<IStoreService>();
        _storeLocatorService = Service<IStoreLocatorService>();
        _essentials = Service<IEssentialsWrapper>();

        // Retry reruns the whole load, including the location lookup, without calling Init again.
        PageRetryCommand = new Command(async () => await LoadPageData());

        GetDirectionsCommand = ReactiveCommand.CreateFromTask<StoreModel>(_storeLocatorService.ExecuteGetDirectionsCommand);

        DoneCommand = ReactiveCommand.CreateFromTask(ReturnToPaymentsView);

        // Only DoneCommand failures are logged; errors from GetDirectionsCommand go to its own
        // ThrownExceptions, which nothing here observes.
        DoneCommand.ThrownExceptions.Subscribe(exception =>
        {
            LoggingService.LogException(exception);
        });
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the store locations.
    /// </summary>
    /// <value>
    /// The store locations.
    /// </value>
    [Reactive] 
    public ObservableCollection<StoreModel>? StoreLocations
    {
        get { return _storeLocations; }
        set
        {
            // The reference check skips notifications when the same collection instance is
            // assigned again.
            if (Equals(_storeLocations, value))
                return;

            this.RaiseAndSetIfChanged(ref _storeLocations, value);
            this.RaisePropertyChanged(nameof(StoreLocations));
        }
    }

    

    /// <summary>
    /// Gets or sets a value indicating whether [show empty view message].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [show empty view message]; otherwise, <c>false</c>.
    /// </value>
    [Reactive]
    public bool ShowEmptyViewMessage
    {
        get { return _showEmptyViewMessage; }
        set
        {
            if (_showEmptyViewMessage == value)
                return;

            this.RaiseAndSetIfChanged(ref _showEmptyViewMessage, value);
            this.RaisePropertyChanged(nameof(ShowEmptyViewMessage));
        }
    }

    /// <summary>
    /// Gets or sets the empty view title.
    /// </summary>
    /// <value>
    /// The empty view title.
    /// </value>
    [Reactive]
    public string? EmptyViewTitle
    {
        get { return _emptyViewTitle; }
        set
        {
            if (string.Equals(_emptyViewTitle, value))
                return;

            this.RaiseAndSetIfChanged(ref _emptyViewTitle, value);
            this.RaisePropertyChanged(nameof(EmptyViewTitle));
        }
    }

    /// <summary>
    /// Gets or sets the get directions command.
    /// </summary>
    /// <value>
    /// The get directions command.
    /// </value>
    public ReactiveCommand<StoreModel, Unit>? GetDirectionsCommand
    {
        get { return _getDirectionsCommand; }
        set
        {
            if (Equals(_getDirectionsCommand, value))
                return;
            _getDirectionsCommand = value;
            this.RaisePropertyChanged(nameof(GetDirectionsCommand));
        }
    }

    /// <summary>
    /// Gets or sets the done command.
    /// </summary>
    /// <value>
    /// The done command.
    /// </value>
    public ReactiveCommand<Unit, Unit>? DoneCommand
    {
        get { return _doneCommand; }
        set
        {
            if (Equals(_doneCommand, value))
                return;
            _doneCommand = value;
            this.RaisePropertyChanged(nameof(DoneCommand));
        }
    }

    /// <summary>
    /// The retry command
    /// </summary>
    public Command PageRetryCommand { get; }
    #endregion
    #region Methods

    /// <summary>
    /// Inits the specified initialize data.
    /// </summary>
    /// <param name="initData">The initialize data.</param>
    /// <returns></returns>
    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        // Loads stores after base initialisation so that the base state is set before PageState
        // changes.
        await LoadPageData();
    }

    /// <summary>
    /// Sets PageState to Loading, then to None on success or Error on failure; it never leaves the
    /// page in Loading unless the awaited calls never finish.
    /// </summary>
    private async Task LoadPageData()
    {
        try
        {
            PageState = LayoutState.Loading;

            // The location lookup is given five seconds. A timeout that throws lands in the catch
            // below and shows the error state, which offers retry.
            using var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(5));


            var currentLocation = await _essentials.GetCurrentLocation(tokenSource);
            if (currentLocation != null)
            {
                ListResponse<StoreModel>? allStores = await _storeService.GetStoresAsync();
                StoreLocations = _storeLocatorService.GetStoreLocations(currentLocation, allStores);
            }
            // Runs even when no location was found, so a null location still ends in the not-found
            // message rather than a blank list. A list kept from an earlier load is not cleared
            // here when the location lookup returns null.
            if (StoreLocations == null || !StoreLocations.Any())
            {
                // A later load that finds stores hides the message again.
                EmptyViewTitle = App.Settings.StoreNotFoundErrorMessage;
                ShowEmptyViewMessage = true;
            }
            else
            {
                ShowEmptyViewMessage = false;
            }
            // The page leaves the loading state even when nothing was found; the empty message,
            // not the error layout, then tells the user.
            PageState = LayoutState.None;
        }
        catch (Exception ex)
        {
            // Any failure in location, store fetch or filtering ends here. The exception is
            // logged, not rethrown, so the page shows its error layout and waits for
            // PageRetryCommand.
            LoggingService.LogException(ex);
            PageState = LayoutState.Error;
        }

    }

    private async Task ReturnToPaymentsView()
    {
        await _navigationService.PopViewModel();
    }
    #endregion
}
