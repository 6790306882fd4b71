namespace SyleVel.D2CPlatform.MobileApps.Core.Constants
{
    public enum PopUpButtonMode
    {
        /// <summary>Accept button only.</summary>
        OneButton,
        /// <summary>Accept and decline.</summary>
        TwoButtons,
        /// <summary>A close button that runs CloseButtonAction.</summary>
        CloseOnly,
        /// <summary>A waiting popup that code closes.</summary>
        NoButtons
    }
}
