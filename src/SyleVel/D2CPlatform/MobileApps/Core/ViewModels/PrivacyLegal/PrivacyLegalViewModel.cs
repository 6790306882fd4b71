/*
 * Builds a fixed three-entry menu of legal documents and opens the matching external URL when an
 * entry's command runs. SetMenuOptions runs in the constructor, so MenuItems is filled before the
 * view binds to it. Each tuple holds a localized title, an empty second string and a page type,
 * and NavigateToPageAsync switches on that page type.
 */
using Microsoft.Maui.ApplicationModel;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.Resources;
using SyleVel.D2CPlatform.MobileApps.Core.Services;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard;
using ReactiveUI.Fody.Helpers;
using static SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Dashboard.HamburgerMenuViewModel;

namespace SyleVel.D2CPlatform.MobileApps.Core.ViewModels.PrivacyLegal;

public class PrivacyLegalViewModel : PolicyBaseViewModel
{
    [Reactive] public List<Tuple<string, string, MenuPageTypes>> MenuItems { get; set; }
    [Reactive] public Command OnMenuItemCommand { get; set; }

    public PrivacyLegalViewModel(ILoggingService l, IEssentialsWrapper essentials, IPopUpHelper p,
        INavigationService n, IMessagingCenterWrapper m, IConnectivityChecks c, IDCardService idc) :
        base(l, essentials, p, n, m, c, idc)
    {
        SetMenuOptions();

        // The command's parameter is the tapped menu tuple, and only its third item decides where
        // Launcher.OpenAsync goes.
        OnMenuItemCommand = new Command<Tuple<string, string, MenuPageTypes>>(async x =>
            await NavigateToPageAsync(x));
    }

    private async Task NavigateToPageAsync(Tuple<string, string, MenuPageTypes> menuPage)
    {
        switch (menuPage.Item3)
        {
            case MenuPageTypes.PrivacyLegal:
                await Launcher.OpenAsync(AppSettings.PrivacyAndSecurityUrl);
                break;

            case MenuPageTypes.TermsConditions:
                await Launcher.OpenAsync(AppSettings.TermsAndConditionsUrl);
                break;

            // Default covers CaliforniaPrivacy and any other MenuPageTypes value, so an unexpected
            // type still opens the California policy URL.
            default:
                await Launcher.OpenAsync(AppSettings.CaliforniaPolicyUrl);
                break;
        }
    }

    private void SetMenuOptions()
    {
        var menuItems = new List<Tuple<string, string, MenuPageTypes>>
        {
            Tuple.Create(AppResources.MenuPrivacyLegal, string.Empty, MenuPageTypes.PrivacyLegal),
            Tuple.Create(AppResources.MenuTermsConditions, string.Empty, MenuPageTypes.TermsConditions),
            Tuple.Create(AppResources.MenuCaliforniaPrivacy, string.Empty, MenuPageTypes.CaliforniaPrivacy)
        };

        // Assigning the finished list in one step raises a single Reactive change notification for
        // the bound menu.
        MenuItems = menuItems;
    }
}
