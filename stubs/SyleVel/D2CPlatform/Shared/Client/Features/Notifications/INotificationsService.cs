// Stand-in for the maker's shared library (not served): notifications.
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;

namespace SyleVel.D2CPlatform.Shared.Client.Features.Notifications;

public interface INotificationsService
{
    Task<ListResponse<NotificationItemModel>> GetNotificationsAsync(AuthenticatedUserModel user);
}
