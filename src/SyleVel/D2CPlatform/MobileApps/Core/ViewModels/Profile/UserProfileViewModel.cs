/*
 * Shows the current-term policy holder's contact details and agent details, and lets the user edit
 * contact information on an external self-service page. Contact fields are reloaded from
 * PolicyHelpers each time the view appears and whenever PageRetryCommand runs. LoadContact
 * replaces the base-class Policy, which ReloadContactInfoPage later uses for its policy id.
 * Editing starts in EditTapped: it asks IBridgeService for a bridge URL for the session's
 * authenticated user, shows an error popup if none comes back, and otherwise shows a confirm
 * popup. Accepting opens that URL through WebAuthenticator, and once the callback arrives the
 * policy data is refreshed and the contacts are reloaded.
 */
using CommunityToolkit.Maui.Converters;
using Microsoft.Extensions.Options;
using SyleVel.D2CPlatform.Maui;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Options;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.PrivacyLegal;
using SyleVel.D2CPlatform.Models.Enums;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.Bridge;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using ReactiveUI.Fody.Helpers;
using AppResources = SyleVel.D2CPlatform.MobileApps.Core.Resources.AppResources;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Profile;

public class UserProfileViewModel : PolicyBaseViewModel
{
    private readonly IPopUpHelper _popUpHelper;
    private readonly IBridgeService _bridgeService;
    private StateManagerContainer _state;
    private readonly EndpointOptions _endpoints;
    private bool showConfDialog = App.IsBrandEncompass;
    private Command editProfileTapped;
    public Command PageRetryCommand { get; }
    [Reactive] public bool ShouldDisplay { get; set; }
    [Reactive] public bool ShouldDisplayAgentViewControl { get; set; }

    public UserProfileViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p, INavigationService n,
        IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) : base(l, essentials, p, n, m, c, idc)
    {
        Title = AppResources.MenuOptionProfile;
        _popUpHelper = Service<IPopUpHelper>();
        _bridgeService = Service<IBridgeService>();
        _state = Service<StateManagerContainer>();
        _endpoints = Service<IOptions<EndpointOptions>>().Value;
        EditProfileTapped = new Command(async () => await EditTapped());
        // Retry reloads the contact fields and then clears PageState, which DisplayWebPage sets to
        // Error when the web flow fails.
        PageRetryCommand = new Command(async () =>
        {
            await LoadContact();
            PageState = LayoutState.None;
        });

    }

    public Command EditProfileTapped
    {
        get => editProfileTapped;
        set
        {
            // Returning early on an equal value keeps the property from raising redundant change
            // notifications.
            if (Equals(editProfileTapped, value))
                return;
            editProfileTapped = value;
            RaisePropertyChanged(nameof(EditProfileTapped));
        }
    }

    [Reactive] public string FirstName { get; set; }
    [Reactive] public string LastName { get; set; }
    [Reactive] public string EmailAddress { get; set; }
    [Reactive] public string Address { get; set; }
    [Reactive] public string Phone { get; set; }
    [Reactive] public AgentDetailsModel AgentDetails { get; set; }

    public bool ShowConfDialog
    {
        get => showConfDialog;
        set
        {
            if (showConfDialog == value)
                return;
            showConfDialog = value;
            RaisePropertyChanged(nameof(ShowConfDialog));
        }
    }

    /// <summary>
    /// As async void, the override returns to its caller at the first await, and the contact load
    /// finishes after that.
    /// </summary>
    public override async void ViewIsAppearing(object sender, EventArgs e)
    {
        base.ViewIsAppearing(sender, e);

        await LoadContact();
    }

    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
        // SetAgentDetails reads Policy, so it runs only after base initialisation has completed.
        SetAgentDetails();
    }

    private void SetAgentDetails()
    {
        // Agent details apply only to the JALTARIX and JALTARIX360 brands; other brands leave
        // AgentDetails null and the agent view hidden.
        if (!App.IsBrandJALTARIX && !App.IsBrandJALTARIX360) return;

        // If Policy is null, the null-conditional leaves AgentDetails null. The agent view is
        // shown only when the distribution channel is Digital.
        AgentDetails = Policy?.AgentDetails;

        if (Policy.DistributionChannel == Channel.Digital)
            ShouldDisplayAgentViewControl = true;
    }

    private async Task LoadContact()
    {
        // When no policy or no ContactInformation comes back, the previously bound field values
        // stay as they were.
        Policy = await PolicyHelpers.GetPolicyByTerm(PolicyTerm.CurrentTerm);

        if (Policy is not null)
        {
            if (Policy.ContactInformation is { } contact)
            {
                FirstName = contact.FirstName;
                LastName = contact.LastName;
                EmailAddress = contact.EmailAddress;
                // Example: Address "1 Main St", SecondaryAddress "Apt 2", City "Town", State "TX",
                // ZipCode "75001" gives "1 Main St", CRLF, "Apt 2 " plus Environment.NewLine, then
                // "Town, TX 75001". The secondary line is skipped when it is null or empty.
                Address = $"{contact.HomeAddress.Address}\r\n" +
                          $"{(!string.IsNullOrEmpty(contact.HomeAddress.SecondaryAddress) ? $"{contact.HomeAddress.SecondaryAddress} {Environment.NewLine}" : string.Empty)}" +
                          $"{contact.HomeAddress.City}, {contact.HomeAddress.State} {contact.HomeAddress.ZipCode}";

                // Only the first listed phone number is formatted.
                Phone = EntryFormatHelper.FormatPhoneNumberUSA(contact.PhoneNumbers?.FirstOrDefault().ToBusinessEntity());
            }
        }
    }

    private async Task EditTapped()
    {
        // The event is logged before the bridge request, so every tap is recorded, even one that
        // ends in the error popup.
        LoggingService.LogEvent(LogEventNames.More_Edit_Profile);
        var bridge = await GetProfileBridgeURL();

        // check if bridge url is missing
        if (string.IsNullOrEmpty(bridge.url))
        {
            await _popUpHelper.ShowPopup(new PopUpConfigModel
            {
                Title = AppResources.ContactPreferencesCssPathNotFoundTitle,
                Description = AppResources.ContactPreferencesCssPathNotFoundDescription,
                DescriptionTextType = TextType.Text,
                ButtonMode = Constants.PopUpButtonMode.OneButton,
                AcceptAction = HidePopup,
                AcceptButtonTitle = AppResources.PageContentWordOK,
                AllowBackgroundTapToClose = true
            });

            return;
        }

        // The popup's accept action hands the bridge tuple to DisplayWebPage, which closes the
        // popup before opening the browser flow.
        await _popUpHelper.ShowPopup(new PopUpConfigModel
        {
            Title = AppResources.EditProfileDialogTitle,
            Description = AppSettings.EditProfileDialogText,
            DescriptionTextType = TextType.Text,
            ButtonMode = Constants.PopUpButtonMode.TwoButtons,
            DeclineAction = HidePopup,
            DeclineButtonTitle = AppResources.CancelButtonText,
            AcceptButtonTitle = AppResources.PageContentWordOK,
            AcceptAction = async void () => await DisplayWebPage(bridge),
            AllowBackgroundTapToClose = true
        });
    }


    /// <summary>
    /// The tracking session is ended before the app hands off to the authenticator. A cancelled
    /// flow is swallowed and leaves the page state unchanged. Any other exception is logged and
    /// sets Error so that PageRetryCommand can reload.
    /// </summary>
    private async Task DisplayWebPage((string url, string callback) bridge)
    {
        try
        {
            HidePopup();
            App.SessionMgr.EndTrackSession();
            await WebAuthenticator.AuthenticateAsync(new Uri(bridge.url), new Uri(bridge.callback));
            // This will be called after callback is OK.
            await ReloadContactInfoPage();
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            LoggingService.LogException(e);
            PageState = LayoutState.Error;
        }
    }

    private async Task ReloadContactInfoPage()
    {
        // The Loading state covers both the refresh by the policy id that LoadContact last set and
        // the reload of the contact fields.
        PageState = LayoutState.Loading;
        await _serviceOrchestrator.RefreshPolicyDataById(Policy.PolicyId);
        await LoadContact();
        PageState = LayoutState.None;
    }

    private async Task<(string url, string callback)> GetProfileBridgeURL()
    {
        // The same callback URI goes into the request and back to the caller, so WebAuthenticator
        // waits for the redirect the bridge was told to use.
        var callbackURI = _endpoints.ContactPreferencesCssCallbackURI;

        var bridgeRequest = new SelfServiceBridgeUrlRequestModel
        {
            SourceAppName = App.Settings.BrandNameShort,
            CallbackUrl = callbackURI,
            DestinationUrl = _endpoints.ContactPreferencesCssLink,
            DestinationPage = SelfServiceBridgePage.ContactInformation
        };

        var authenticatedUser = await _state.Session.GetAsync<AuthenticatedUserModel>("User");
        var bridgeResponse = await _bridgeService.GetSelfServiceBridgeUrlAsync(authenticatedUser, bridgeRequest);
        var originalString = bridgeResponse?.Value;
        // Inserts a question mark so the token becomes a query parameter:
        // ".../sso-redirectToken=abc" becomes ".../sso-redirect?Token=abc". Every occurrence is
        // replaced.
        var bridge = originalString?.Replace("sso-redirectToken=", "sso-redirect?Token=");

        return (bridge, callbackURI);
    }
}
