/*
 * Popup page that sets up its buttons whenever its binding context becomes a PopUpConfigModel.
 * ButtonMode decides which buttons show, and each button runs the matching action from the config.
 */
using SyleVel.D2CPlatform.MobileApps.Core.Constants;
using SyleVel.D2CPlatform.MobileApps.Core.Helpers;

namespace SyleVel.D2CPlatform.MobileApps.Core.Views.PopUp;

/// <summary>
/// The popup of IPopUpHelper: bound to a PopUpConfigModel, buttons shown by its ButtonMode.
/// </summary>
public partial class PopUpView : ContentPage
{
    public PopUpView()
    {
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // Any other binding context, null included, leaves the buttons as they were.
        if (BindingContext is not PopUpConfigModel config)
        {
            return;
        }

        // OneButton and TwoButtons show Accept, only TwoButtons adds Decline, and CloseOnly shows
        // just Close.
        AcceptButton.IsVisible = config.ButtonMode is PopUpButtonMode.OneButton or PopUpButtonMode.TwoButtons;
        DeclineButton.IsVisible = config.ButtonMode == PopUpButtonMode.TwoButtons;
        CloseButton.IsVisible = config.ButtonMode == PopUpButtonMode.CloseOnly;
        // A null action makes the tap do nothing.
        AcceptButton.Command = new Command(() => config.AcceptAction?.Invoke());
        DeclineButton.Command = new Command(() => config.DeclineAction?.Invoke());
        CloseButton.Command = new Command(() => config.CloseButtonAction?.Invoke());
    }
}
