/*
 * Lets the user call the claims department from a lazily built command. When executed, it tries to
 * dial the configured claims number. If dialing reports failure, a two-button popup offers to copy
 * the number to the clipboard, followed by a one-button confirmation. A logging event is recorded
 * only when the call is placed.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SyleVel.D2CPlatform.MobileApps.Core.Constants;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Claims
{
    public class ContactClaimsViewModel : PolicyBaseViewModel
    {
        public readonly IEssentialsWrapper _essentialsService;

        private ICommand _placeCallCommand;

        public ICommand PlaceCallCommand
        {
            get
            {
                // The command is created on first read and cached, so every later read of the
                // property returns the same instance.
                return _placeCallCommand ?? (_placeCallCommand = new Command(ExecutePlaceCallCommand));
            }
        }

        public ContactClaimsViewModel(
            ILoggingService l,
            IEssentialsWrapper essentials,
            IPopUpHelper p,
            INavigationService n,
            IMessagingCenterWrapper m,
            IConnectivityChecks c,
            IDCardService idc
            )
            : base(l, essentials, p, n, m, c, idc)
        {
            Title = AppSettings.ClaimsTitle;
            // The field is filled from the base Service lookup rather than from the essentials
            // constructor argument.
            _essentialsService = Service<IEssentialsWrapper>();
        }

        private async void ExecutePlaceCallCommand()
        {
            // The boolean result chooses the path: false leads to the clipboard fallback popups,
            // and true leads to the logging event.
            var callPlaced = _essentialsService.PlacePhoneCall(AppSettings.ClaimsDepartmentPhone);
            if (!callPlaced)
            {
                await _popupHelper.ShowPopup(new PopUpConfigModel()
                {
                    Title = AppResources.PageContentWordsNumberSentToClipboard,
                    Description = AppResources.PageContentWordsCannotDialPhone,
                    DescriptionTextType = TextType.Text,
                    ButtonMode = PopUpButtonMode.TwoButtons,
                    DeclineAction = () =>
                    {
                        // Declining only hides the popup; nothing is copied.
                        _popupHelper.HidePopup();
                    },
                    DeclineButtonTitle = AppResources.CancelButtonText,
                    AcceptButtonTitle = AppResources.PageContentWordCall,
                    AcceptAction = async () =>
                    { 
                        // The first popup is hidden before the number is copied and the
                        // confirmation popup is shown.
                        _popupHelper.HidePopup();
                        await _essentialsService.SendToClipboard(AppSettings.ClaimsDepartmentPhone);
                        await _popupHelper.ShowPopup(new PopUpConfigModel()
                        {
                            Title = AppResources.PageContentWordsNumberSentToClipboard,
                            Description = AppResources.PageContentWordsCannotDialPhone,
                            DescriptionTextType = TextType.Text,
                            ButtonMode = PopUpButtonMode.OneButton,
                            AcceptAction = () => {
                                // The confirmation offers only a close action, which can also be
                                // triggered by tapping the background.
                                _popupHelper.HidePopup();
                            },
                            AcceptButtonTitle = AppResources.PageContentWordClose,
                            AllowBackgroundTapToClose = true,
                        });
                    },
                    AllowBackgroundTapToClose = true
                });
            }
            else
            {
                // This event is logged only on the successful-dial path; the fallback path records
                // no event.
                LoggingService.LogEvent(LogEventNames.Contact_Claims_Call, null, true);
            }
        }
    }
}
