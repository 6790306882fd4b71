// Stand-in for the insurer's servers: sign-in, notifications, app status, stores and events.
using SyleVel.D2CPlatform.Models.BusinessEntity;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Login;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.AppStatus;
using SyleVel.D2CPlatform.Shared.Client.Features.Events;
using SyleVel.D2CPlatform.Shared.Client.Features.Notifications;
using SyleVel.D2CPlatform.Shared.Client.Features.StoreLocator;

namespace Stubs;

internal sealed class LoginService : ILoginService
{
    public Task<ValueResponse<AuthenticatedUserModel>> SignInAsync(string userName, string password)
    {
        var user = Backend.Current.User(userName);
        return user != null && user.Password == password
            ? Reply.Value(new AuthenticatedUserModel { UserName = user.UserName, FirstName = user.FirstName, LastName = user.LastName })
            : Reply.Fail<ValueResponse<AuthenticatedUserModel>>("The user name or password you entered is incorrect.");
    }
}

internal sealed class NotificationsService : INotificationsService
{
    public Task<ListResponse<NotificationItemModel>> GetNotificationsAsync(AuthenticatedUserModel user) =>
        Backend.Current.User(user?.UserName) is { } u
            ? Reply.List(Backend.Copy(u.Notifications))
            : Reply.Fail<ListResponse<NotificationItemModel>>("Unknown user.");
}

internal sealed class AppStatusService : IAppStatusService
{
    public Task<ValueResponse<string>> GetAppStatusAsync(string appVersion)
    {
        var status = Backend.Current.Data.AppStatus;
        var version = Version.Parse(appVersion);
        return Reply.Value(status.Down ? "Down"
            : version < Version.Parse(status.MinimumVersion) ? "UpdateRequired"
            : version < Version.Parse(status.LatestVersion) ? "UpdateNotRequired"
            : "Fine");
    }
}

internal sealed class StoreService : IStoreService
{
    public Task<ListResponse<StoreModel>> GetStoresAsync() => Reply.List(Backend.Copy(Backend.Current.Data.Stores));
}

internal sealed class EventsService : IEventsService
{
}
