using System.Threading.Tasks;
using SyleVel.D2CPlatform.MobileApps.Core.Views.ContentViews.Models;

namespace SyleVel.D2CPlatform.MobileApps.Core.Factories
{
    public static class NotificationCardFactory
    {
        public interface INotificationCard
        {
            NotificationCardModel GetCard();
        }

        /// <summary>
        /// The dashboard card of that kind for the signed-in user's policy, or null when none applies.
        /// </summary>
        public static async Task<INotificationCard> Build(NotificationType type)
        {
            switch (type)
            {
                case NotificationType.ReinstatementSuccess:
                    return new ReinstatementSuccessNotificationCard();
                case NotificationType.PaymentDue:
                    var card = new PaymentNotificationCard();
                    return await card.LoadAsync() ? card : null;
                default:
                    return null;
            }
        }
    }
}
