/*
 * Collects the driver's first name, last name and phone number for a roadside request that arrives
 * as navigation data, then sends the request on. Init keeps the NsdCustomerServiceRequest in a
 * field and attaches validation rules to the three fields. NextCommand validates the fields and
 * copies them into the request. If the "RoadsideDay2" feature flag is on, it submits the request
 * through the roadside service and opens the drop confirmation page with the result; otherwise it
 * passes the request to the service type page. The other commands log a tap, dial 911, or open the
 * accident checklist.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using SyleVel.D2CPlatform.ExternalServices.RoadsideAssistance;
using SyleVel.D2CPlatform.Models;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers.ValidationRules;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.AccidentChecklist;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;
using SyleVel.D2CPlatform.Shared.Client.Features.RoadSideAssistance;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.RoadSide;

public class DriverContactInfoViewModel : PolicyBaseViewModel
{
    #region --Declarations--
        /// <summary>
        /// Passed with every LogEvent call in this class so each event records which page raised
        /// it.
        /// </summary>
        private readonly Dictionary<string, string> _logDetails = new() { { "FromPage", "Roadside Driver Contact Page" } };

    private ReactiveCommand<Unit, Unit> _nextCommand;
    private ReactiveCommand<Unit, Unit> _accidentChecklistCommand;
    private ReactiveCommand<Unit, Unit> _call911Command;
    private ReactiveCommand<Unit, Unit> _logCallRoadsideNumberCommand;

    /// <summary>
    /// This setter and the three after it skip RaisePropertyChanged when the same command instance
    /// is assigned again.
    /// </summary>
    public ReactiveCommand<Unit, Unit> NextCommand
    {
            get => _nextCommand;
            set
            {
                if (Equals(_nextCommand, value))
                {
                    return;
                }

                _nextCommand = value;
                this.RaisePropertyChanged();
            }
        }

    public ReactiveCommand<Unit, Unit> AccidentChecklistCommand
    {
            get => _accidentChecklistCommand;
            set
            {
                if (Equals(_accidentChecklistCommand, value))
                {
                    return;
                }

                _accidentChecklistCommand = value;
                this.RaisePropertyChanged();
            }
        }

    public ReactiveCommand<Unit, Unit> Call911Command
    {
            get => _call911Command;
            set
            {
                if (Equals(_call911Command, value))
                {
                    return;
                }

                _call911Command = value;
                this.RaisePropertyChanged();
            }
        }

    public ReactiveCommand<Unit, Unit> LogCallRoadsideNumberCommand
    {
            get => _logCallRoadsideNumberCommand;
            set
            {
                if (Equals(_logCallRoadsideNumberCommand, value))
                {
                    return;
                }

                _logCallRoadsideNumberCommand = value;
                this.RaisePropertyChanged();
            }
        }

    /// <summary>
    /// Each field starts as a new object, so Init can read Value before the user has typed
    /// anything.
    /// </summary>
    [Reactive] public ValidatableObject<string> PhoneNumber { get; set; } = new();
    [Reactive] public ValidatableObject<string> LastName { get; set; } = new();
    [Reactive] public ValidatableObject<string> FirstName { get; set; } = new();
    /// <summary>
    /// Set only by Init, and only when the navigation data is a request. NextCommand writes to it,
    /// so it expects Init to have received one.
    /// </summary>
    private NsdCustomerServiceRequest customerServiceRequest;

    private readonly IRoadSideService _roadSideService;
    #endregion

    #region --Constructor(s)--
    public DriverContactInfoViewModel
    (
        ILoggingService l,
        IEssentialsWrapper essentials,
        IPopUpHelper p,
        INavigationService n,
        IMessagingCenterWrapper m,
        IConnectivityChecks c,
        IDCardService idc,
        IRoadSideService rs
    )
        : base(l, essentials, p, n, m, c, idc)
    {
        Title = AppResources.RoadSideAssistanceTitle;
        NextCommand = ReactiveCommand.CreateFromTask(ExecuteContactInfoNextCommand);
        AccidentChecklistCommand = ReactiveCommand.CreateFromTask(async () => await ExecuteAccidentChecklistCommand());
        Call911Command = ReactiveCommand.Create(ExecuteCall911Command);
        LogCallRoadsideNumberCommand = ReactiveCommand.Create(ExecuteLogCallRoadsideNumberCommand);
        _roadSideService = rs;
    }
    #endregion

    #region --Override Methods--
    public override async Task Init(NavModel initData)
    {
        await base.Init(initData);

        // Navigation data of any other type leaves the field as it was.
        if (initData.Data is NsdCustomerServiceRequest)
        {
            customerServiceRequest = (NsdCustomerServiceRequest)initData.Data;
            // Any exception raised while building the initial CustomerInfo is logged and
            // swallowed, so Init still reaches AddValidationRules.
            try
            {
                customerServiceRequest.CustomerInfo = new NsdCustomerInfo
                    {FirstName = FirstName.Value, LastName = LastName.Value, Phone = PhoneNumber.Value};
            }
            catch (Exception ex)
            {
                LoggingService.LogException(ex);
            }
        }

        // Rules are appended to the fields' Validations lists, so each call to Init adds another
        // set.
        AddValidationRules();
    }
    #endregion

    #region --Commands Methods--
    private async Task ExecuteContactInfoNextCommand()
    {
        // All three Validate calls run before their results are combined. Joining the calls with
        // && would stop at the first failure and leave the remaining fields without their
        // messages.
        var validPhone = PhoneNumber.Validate();
        var validFirstName = FirstName.Validate();
        var validLastName = LastName.Validate();

        if (validFirstName && validLastName && validPhone) //Contact Info is Valid Move to next page
        {
            // CustomerInfo is replaced with the validated values, and SmsEnabled is set to "Yes"
            // here.
            customerServiceRequest.CustomerInfo = new NsdCustomerInfo
            {
                FirstName = FirstName.Value,
                LastName = LastName.Value,
                Phone = PhoneNumber.Value,
                SmsEnabled = "Yes"
            };
            // The flag chooses between submitting from this page and moving on to the service type
            // step.
            if(await _featureManager.IsEnabledAsync("RoadsideDay2"))
            {
               
                // A drop-off location is optional and is only filled in when present.
                // ServiceLocation is dereferenced with no null check, so this path expects the
                // request to carry one. Both locations get the name as "First Last", for example
                // "Ann Lee".
                if (customerServiceRequest.DropOffLocation != null)
                {
                    customerServiceRequest.DropOffLocation.Name = customerServiceRequest.CustomerInfo.FirstName + " " + customerServiceRequest.CustomerInfo.LastName;
                    customerServiceRequest.DropOffLocation.Phone = customerServiceRequest.CustomerInfo.Phone;

                }
                customerServiceRequest.ServiceLocation.Name = customerServiceRequest.CustomerInfo.FirstName + " " + customerServiceRequest.CustomerInfo.LastName;
                customerServiceRequest.ServiceLocation.Phone = customerServiceRequest.CustomerInfo.Phone;
                // Writes the whole request, serialized as JSON, to the console.
                Console.WriteLine(JsonConvert.SerializeObject(customerServiceRequest));

                // A popup with no buttons stays up while the request is submitted. A background
                // tap can still close it.
                await _popupHelper.ShowPopup(new PopUpConfigModel
                {
                    Title = AppResources.RoadSideMapHelpWay,
                    Description = AppResources.RoadSideMapHelpWayBody,
                    DescriptionTextType = TextType.Text,
                    ButtonMode = Constants.PopUpButtonMode.NoButtons,
                    AllowBackgroundTapToClose = true,
                });
                // The popup shown above is awaited first, so the request is only submitted after
                // ShowPopup completes.
                var result = await _roadSideService.SubmitCustomerRequest(customerServiceRequest);
                // On failure the waiting popup is hidden and an error popup with one OK button,
                // which hides it, is shown. The early return keeps the user on this page.
                if (!result.Successful) {
                    HidePopup();
                    await _popupHelper.ShowPopup(new PopUpConfigModel
                    {
                        Title = "Error Occured",
                        Description = "An Unexpected Error Occured Please Try Again Later",
                        DescriptionTextType = TextType.Text,
                        ButtonMode = Constants.PopUpButtonMode.OneButton,
                        AcceptAction = new Action(() => { HidePopup(); }),
                        AcceptButtonTitle = "Ok",
                        AllowBackgroundTapToClose = true,
                    }).ConfigureAwait(false);
                    return;
                }
                // Runs once after four seconds (returning false stops the timer), and navigates
                // with the submitted request's result.
                Device.StartTimer(new TimeSpan(0, 0, 4), () =>
                {
                    // Hides the waiting popup and pushes the confirmation page with the
                    // submission's Value on the main thread.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        HidePopup();
                        await _navigationService.PushViewModel<RoadSideConfirmDropViewModel>(result.Value);
                    });
                    return false;
                });



            }
            else
            {
                // With the flag off, nothing is submitted here; the request is handed to
                // ServiceTypeViewModel for the next step.
                LoggingService.LogEvent(LogEventNames.Roadside_Continue, _logDetails);
                await _navigationService.PushViewModel<ServiceTypeViewModel>(customerServiceRequest);
            }
        }
    }

    /// <summary>
    /// The phone number must be non-empty and exactly 14 characters, because the minimum and
    /// maximum are both 14. A 10-character entry fails, while "(555) 123-4567" passes. Both phone
    /// rules use the same message. Both names only need to be non-empty.
    /// </summary>
    private void AddValidationRules()
    {
        PhoneNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.PhoneNumberRequired });
        PhoneNumber.Validations.Add(new IsLenghtValidRule<string>
        {
            ValidationMessage = AppResources.PhoneNumberRequired,
            MaximumLength = 14,
            MinimumLength = 14
        });
        FirstName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.FirstNameRequired });
        LastName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.LastNameRequired });
    }

    /// <summary>
    /// Logs the tap and then dials 911 through the essentials wrapper.
    /// </summary>
    private void ExecuteCall911Command()
    {
        LoggingService.LogEvent(LogEventNames.Call_911_Click, _logDetails);
        _essentials.PlacePhoneCall("911");
    }

    /// <summary>
    /// Only logs the tap; no call is placed here.
    /// </summary>
    private void ExecuteLogCallRoadsideNumberCommand()
    {
        LoggingService.LogEvent(LogEventNames.Call_RoadsideNumber_Click, _logDetails);
    }

    /// <summary>
    /// Pushes the accident checklist on top of this page without making it the navigation root.
    /// </summary>
    private async Task ExecuteAccidentChecklistCommand()
    {
        LoggingService.LogEvent(LogEventNames.Roadside_Checklist_Click, _logDetails);
        await _navigationService.PushViewModel<AccidentChecklistViewModel>(animated: true, setAsRoot: false);
    }
    #endregion

    
}
