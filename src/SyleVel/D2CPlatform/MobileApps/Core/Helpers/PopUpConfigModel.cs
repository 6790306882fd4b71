/*
 * Settings for one popup, filled by the caller and read by IPopUpHelper.ShowPopup.
 */
using System;
using SyleVel.D2CPlatform.MobileApps.Core.Constants;

namespace SyleVel.D2CPlatform.MobileApps.Core.Helpers
{
    /// <summary>
    /// What IPopUpHelper.ShowPopup shows: the texts, which buttons (ButtonMode) and what they run.
    /// </summary>
    public class PopUpConfigModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The MAUI TextType, plain text or HTML, selecting how Description is rendered.
        /// </summary>
        public Microsoft.Maui.TextType DescriptionTextType { get; set; }
        public PopUpButtonMode ButtonMode { get; set; }
        public Action AcceptAction { get; set; }
        public string AcceptButtonTitle { get; set; }
        public Action DeclineAction { get; set; }
        public string DeclineButtonTitle { get; set; }
        public Action CloseButtonAction { get; set; }
        public bool AllowBackgroundTapToClose { get; set; }
    }
}
