/*
 * Backs the screen shown for a cancelled policy. Init takes the policy from the navigation data
 * and fills in the bound text: the agent address, the agent email, a fixed cancellation message
 * and the firm id. Each bindable property skips unchanged values and raises change notifications
 * when it stores a new one. Two commands handle user actions. Close sends a messaging-center
 * message and then returns to the login view. Call opens the phone dialer with the customer
 * service number, logs the call event and records any failure.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.Maui;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Policies.CancelledPolicy;

public class PolicyCancelledViewModel : BaseViewModel
{
    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);
       
        // Init expects initData, its Policy and the policy's AgentDetails to be non-null. A failed
        // cast or a missing value makes the dereferences below throw.
        Policy = initData.Policy as IPolicy;
        Address = Policy.AgentDetails.Address.FullAddress.Trim();
        // A null or empty agent email is shown as "N/A" instead of a blank field.
        Email = string.IsNullOrEmpty(Policy.AgentDetails.EmailAddress) ? "N/A" : Policy.AgentDetails.EmailAddress;
        // For policy number ABC1, the text begins "Your Policy, ABC1, has been canceled…",
        // followed by two line breaks and the request to call.
        PolicyMessage = $"Your Policy, {Policy.PolicyNumber}, has been canceled and policy information is not available at this time." +
            $"{Environment.NewLine}{Environment.NewLine} Please call your agent or customer service and we will be happy to assist you.";
        // The null-forgiving operator only silences the compiler and performs no runtime check on
        // FirmId.
        FirmId = (int)Policy.FirmId!;
    }

    private readonly INavigationService _navigationService;
    private readonly IMessagingCenterWrapper _messagingCenter;
    private string _textMessage;
    private string _phoneNumber;
    private IPolicy _policy;
    private string _policyMessage;
    private string _emailAddress;
    private string _address;
    private int _firmId;

    public string DialerText
    {
        get => _dialerText;
        set
        {
            // An ordinal comparison means that a change in case alone still counts as a new value.
            if (string.Equals(_dialerText, value, StringComparison.Ordinal))
            {
                return;
            }

            _dialerText = value;
            RaisePropertyChanged(nameof(DialerText));
        }
    }

    [Reactive]
    public string TextMessage
    {
        get => _textMessage;
        set
        {
            if (string.Equals(_textMessage, value, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _textMessage, value);
            RaisePropertyChanged(nameof(TextMessage));
        }
    }

    [Reactive]
    public string PhoneNumber
    {
        get => _phoneNumber;
        set
        {
            if (string.Equals(_phoneNumber, value, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _phoneNumber, value);
            RaisePropertyChanged(nameof(PhoneNumber));
        }
    }

    [Reactive]
    public IPolicy Policy
    {
        get => _policy;
        set
        {
            // This uses object.Equals, so it compares references unless the policy type overrides
            // Equals.
            if (Equals(_policy, value))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _policy, value);
            RaisePropertyChanged();
        }
    }

    [Reactive]
    public string PolicyMessage
    {
        get => _policyMessage;
        set
        {
            if (string.Equals(_policyMessage, value, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _policyMessage, value);
            RaisePropertyChanged(nameof(PolicyMessage));
        }
    }

    [Reactive]
    public string Email
    {
        get => _emailAddress;
        set
        {
            if (string.Equals(_emailAddress, value, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _emailAddress, value);
            RaisePropertyChanged(nameof(Email));
        }
    }

    [Reactive]
    public string Address
    {
        get => _address;
        set
        {
            if (string.Equals(_address, value, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _address, value);
            RaisePropertyChanged(nameof(Address));
        }
    }

    [Reactive]
    public int FirmId
    {
        get => _firmId;
        set
        {
            if (_firmId == value)
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _firmId, value);
            RaisePropertyChanged(nameof(FirmId));
        }
    }

    public ReactiveCommand<Unit, Unit> OnCloseButtonCommand { get; }
    public ReactiveCommand<Unit, Unit> OnCallCommand { get; }

    /// <summary>
    /// This is initialized from the static app settings when the instance is created, before the
    /// constructor body runs.
    /// </summary>
    private string _dialerText = SyleVel.D2CPlatform.Maui.App.Settings.DefaultContactAgentMessageText;

    public PolicyCancelledViewModel(ILoggingService l,
                    IEssentialsWrapper essentials,
                    IPopUpHelper p,
                    INavigationService n,
                    IMessagingCenterWrapper m,
                    IConnectivityChecks c) :
            base(l, essentials, p, n, m, c)
    {
        _navigationService = n;
        _messagingCenter = m;
        // Close is synchronous and so uses Create. CallAsync returns a Task and so uses
        // CreateFromTask.
        OnCloseButtonCommand = ReactiveCommand.Create(Close);
        OnCallCommand = ReactiveCommand.CreateFromTask(CallAsync);
    }

    private void Close()
    {
        // The string payload is sent to subscribers of RemoveCredentialsFromLoginView before
        // navigation begins.
        _messagingCenter.Send("justPassword", "RemoveCredentialsFromLoginView");
        _navigationService.NavigateToLoginVM(true, false);
    }

    private Task CallAsync()
    {
        try
        {
            // On a device without dialer support the dialer is skipped, but the event below is
            // still logged with the number.
            if (PhoneDialer.Default.IsSupported)
            {
                PhoneDialer.Default.Open(AppSettings.CustomerServicePhone);
            }
            Dictionary<string, string> thirdPartyCall = new Dictionary<string, string>
            {
                { "NumberDialed",AppSettings.CustomerServicePhone}
            };

            LoggingService.LogEvent(LogEventNames.Phone_Dialer_Clicked, thirdPartyCall);
        }
        catch (ArgumentNullException anEx)
        {
            // Number was null or white space
            LoggingService.LogException(anEx);
        }
        catch (FeatureNotSupportedException)
        {
            // Phone Dialer is not supported on this device
        }
        catch (Exception ex)
        {
            // Something else happened
            LoggingService.LogException(ex);
        }

        // All work runs synchronously and every exception is caught above, so the command always
        // receives a completed task.
        return Task.CompletedTask;
    }
}
