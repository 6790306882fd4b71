using SyleVel.D2CPlatform.Shared.Client.Features.Policy.BillingDetails;
using SyleVel.D2CPlatform.Shared.Client.Features.Policy.Shared;

namespace SyleVel.D2CPlatform.MobileApps.Core.Helpers
{
    /// <summary>
    /// What a screen is opened with: INavigationService hands it to the view model's Init.
    /// </summary>
    public class NavModel
    {
        public object Data { get; set; }
        public string Title { get; set; }
        public IPolicy Policy { get; set; }
        public BillingDetailsModel BillingDetails { get; set; }
        public bool? Flag1 { get; set; }
    }
}
