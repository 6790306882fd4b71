/*
 * Analytics event names passed to ILoggingService.LogEvent as shared read-only instances. Each is
 * built with nameof, so its Name equals its field name exactly, case and underscores included, and
 * renaming a field changes the event that is sent.
 */
namespace SyleVel.D2CPlatform.MobileApps.Core.Helpers
{
    public static class LogEventNames
    {
        /// <summary>
        /// Call buttons: emergency, roadside and claims.
        /// </summary>
        public static readonly LogEventName Call_911_Click = new(nameof(Call_911_Click));
        public static readonly LogEventName Call_RoadsideNumber_Click = new(nameof(Call_RoadsideNumber_Click));
        public static readonly LogEventName Contact_Claims_Call = new(nameof(Contact_Claims_Call));
        /// <summary>
        /// Home screen taps: brand return, claims, ID card, payments, reinstatement, roadside.
        /// </summary>
        public static readonly LogEventName Home_Brand_Return = new(nameof(Home_Brand_Return));
        public static readonly LogEventName Home_Claims_Clicks = new(nameof(Home_Claims_Clicks));
        public static readonly LogEventName Home_ID_Card_Click = new(nameof(Home_ID_Card_Click));
        public static readonly LogEventName Home_Pay_Now_Recent_Payments = new(nameof(Home_Pay_Now_Recent_Payments));
        public static readonly LogEventName Home_Reinstate_Now = new(nameof(Home_Reinstate_Now));
        public static readonly LogEventName Home_Roadside_Click = new(nameof(Home_Roadside_Click));
        public static readonly LogEventName Home_View_All_Payments = new(nameof(Home_View_All_Payments));
        /// <summary>
        /// Which payment method the user picks on the make-payment screen.
        /// </summary>
        public static readonly LogEventName Make_Payment_Current = new(nameof(Make_Payment_Current));
        public static readonly LogEventName Make_Payment_New_Method = new(nameof(Make_Payment_New_Method));
        public static readonly LogEventName Make_Payment_Other = new(nameof(Make_Payment_Other));
        /// <summary>
        /// Profile, tab and dialer events.
        /// </summary>
        public static readonly LogEventName More_Edit_Profile = new(nameof(More_Edit_Profile));
        public static readonly LogEventName Payments_Home_Click = new(nameof(Payments_Home_Click));
        public static readonly LogEventName Payments_Pay_Now_Click = new(nameof(Payments_Pay_Now_Click));
        public static readonly LogEventName Phone_Dialer_Clicked = new(nameof(Phone_Dialer_Clicked));
        public static readonly LogEventName Policies_Home_Click = new(nameof(Policies_Home_Click));
        /// <summary>
        /// Roadside flow: screens viewed and actions taken, in one family of names.
        /// </summary>
        public static readonly LogEventName Roadside_Checklist_Click = new(nameof(Roadside_Checklist_Click));
        public static readonly LogEventName Roadside_Confirm_Location_Screen_View = new(nameof(Roadside_Confirm_Location_Screen_View));
        public static readonly LogEventName Roadside_Continue = new(nameof(Roadside_Continue));
        public static readonly LogEventName Roadside_Drop_Off_Screen_View = new(nameof(Roadside_Drop_Off_Screen_View));
        public static readonly LogEventName Roadside_Location_Screen_View = new(nameof(Roadside_Location_Screen_View));
        public static readonly LogEventName Roadside_Location_Search_Screen_View = new(nameof(Roadside_Location_Search_Screen_View));
        public static readonly LogEventName Roadside_Notes_Added = new(nameof(Roadside_Notes_Added));
        public static readonly LogEventName Roadside_Request_Complete_Click_Cancel = new(nameof(Roadside_Request_Complete_Click_Cancel));
        /// <summary>
        /// The lowercase "selected" is part of the sent name, since nameof copies the field name as
        /// written.
        /// </summary>
        public static readonly LogEventName Roadside_Vehicle_selected = new(nameof(Roadside_Vehicle_selected));
    }
}
