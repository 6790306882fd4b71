/*
 * Keeps the signed-in user's notifications as one shared load task and holds a deep link until
 * sign-in. Setting FullyLoggedIn to true starts LoadAsync, which reads the "User" session entry,
 * fetches that user's items and maps each one through ToModel. Notifications starts the same load
 * on first read if none has begun, then blocks until it finishes. ReceiveDeepLink stores the link,
 * and CheckDeepLinkAndHandleAfterLoginAsync takes and clears it before opening it in the browser,
 * so a stored link opens once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;
using SyleVel.D2CPlatform.MobileApps.Core.ViewModels.Payments;
using SyleVel.D2CPlatform.Shared.Client.Core.StateManagement;
using SyleVel.D2CPlatform.Shared.Client.Features.Account.Shared;
using SyleVel.D2CPlatform.Shared.Client.Features.Notifications;
using NotificationModel = global::Services.Models.NotificationModel;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// The signed-in user's notifications, loaded when the user is fully logged in, and deep links
    /// (App.OnAppLinkRequestReceived) held until then.
    /// </summary>
    public class NotificationService : INotificationService
    {
        private readonly INotificationsService _notificationsService;
        private readonly StateManagerContainer _state;
        private readonly IEssentialsWrapper _essentials;
        /// <summary>
        /// Shared load task, replaced each time FullyLoggedIn is set to true, so every later read
        /// of Notifications sees the newer fetch.
        /// </summary>
        private Task<List<NotificationModel>> _notifications;
        private bool _fullyLoggedIn;
        private Uri _pendingDeepLink;

        public NotificationService(INotificationsService notificationsService, StateManagerContainer state, IEssentialsWrapper essentials)
        {
            _notificationsService = notificationsService;
            _state = state;
            _essentials = essentials;
        }

        public bool FullyLoggedIn
        {
            get => _fullyLoggedIn;
            set
            {
                _fullyLoggedIn = value;
                if (value)
                {
                    // Each true assignment starts a fresh fetch, even when the value was already
                    // true; false leaves the last loaded list in place.
                    _notifications = LoadAsync();
                }
            }
        }

        /// <summary>
        /// Blocks the caller until the session read completes. It is true only when a stored status
        /// exists and both flags are set, and false when there is no "PaymentProcessed" entry.
        /// </summary>
        public bool ReinstatementComplete
            => _state.Session.GetAsync<PaymentSubmissionStatusModel>("PaymentProcessed").GetAwaiter().GetResult()
                is { IsReinstatement: true, IsPaymentSubmissionSuccessful: true };

        /// <summary>
        /// Blocks until the load ends; a failed load rethrows its exception on every read, because
        /// the faulted task stays cached.
        /// </summary>
        public IEnumerable<NotificationModel> Notifications => (_notifications ??= LoadAsync()).GetAwaiter().GetResult();

        public async Task CheckDeepLinkAndHandleAfterLoginAsync()
        {
            // Exchange takes the link and clears it in one step, so two overlapping calls cannot
            // both open it.
            var link = Interlocked.Exchange(ref _pendingDeepLink, null);
            if (link != null)
            {
                await _essentials.OpenBrowser(link);
            }
        }

        /// <summary>
        /// Opens the link now when the user is fully logged in, else once after sign-in.
        /// </summary>
        public Task ReceiveDeepLink(Uri link)
        {
            // A newer link replaces one still pending.
            _pendingDeepLink = link;
            return FullyLoggedIn ? CheckDeepLinkAndHandleAfterLoginAsync() : Task.CompletedTask;
        }

        private async Task<List<NotificationModel>> LoadAsync()
        {
            var user = await _state.Session.GetAsync<AuthenticatedUserModel>("User").ConfigureAwait(false);
            var response = await _notificationsService.GetNotificationsAsync(user).ConfigureAwait(false);
            // A null response or null Items gives an empty list rather than null.
            return response?.Items?.Select(ToModel).ToList() ?? new List<NotificationModel>();
        }

        /// <summary>
        /// CTA is null when Url is null or empty, so no action is offered; otherwise the Uri is
        /// built only when the action runs.
        /// </summary>
        private NotificationModel ToModel(NotificationItemModel item) => new()
        {
            Type = item.Type,
            Title = item.Title,
            RightTitle = item.RightTitle,
            Summary = item.Summary,
            Sentence = item.Sentence,
            Message = item.Message,
            Url = item.Url,
            CTATitle = item.CtaTitle,
            GoToDetail = item.GoToDetail,
            CTA = string.IsNullOrEmpty(item.Url) ? null : () => _essentials.OpenBrowser(new Uri(item.Url))
        };
    }
}
