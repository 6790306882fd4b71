/*
 * Keeps every subscription in one list guarded by a lock. Deliver copies the matching entries
 * under the lock and calls them outside it. A callback can therefore subscribe or unsubscribe
 * without deadlocking, and without changing the delivery already in progress. Matching compares
 * the generic sender type, the argument type and the message text exactly. Argument-less messages
 * use null as the argument type. A subscriber for a base type is not reached when Send uses a
 * derived TSender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyleVel.D2CPlatform.MobileApps.Core.Interfaces;

namespace SyleVel.D2CPlatform.MobileApps.Core.Services
{
    /// <summary>
    /// Publish/subscribe keyed by sender type, argument type and message; callbacks run on the
    /// sender's thread, in subscription order.
    /// </summary>
    public class MessagingCenterWrapper : IMessagingCenterWrapper
    {
        /// <summary>
        /// Callback wraps the typed delegate and casts sender and args back to the subscribed
        /// types.
        /// </summary>
        private sealed record Subscription(object Subscriber, Type SenderType, Type ArgsType, string Message, Action<object, object> Callback);

        private readonly List<Subscription> _subscriptions = new();

        public void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Deliver(typeof(TSender), typeof(TArgs), message, sender, args);

        public void Send<TSender>(TSender sender, string message) where TSender : class
            => Deliver(typeof(TSender), null, message, sender, null);

        public void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback) where TSender : class
            => Add(new Subscription(subscriber, typeof(TSender), typeof(TArgs), message, (s, a) => callback((TSender)s, (TArgs)a)));

        public void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class
            => Add(new Subscription(subscriber, typeof(TSender), null, message, (s, _) => callback((TSender)s)));

        /// <summary>
        /// Removes every entry for this subscriber with ArgsType typeof(TArgs). Entries from the
        /// one-argument Subscribe have a null ArgsType and are not matched here.
        /// </summary>
        public void UnSubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.SenderType == typeof(TSender) && s.ArgsType == typeof(TArgs) && s.Message == message);
            }
        }

        private void Add(Subscription subscription)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
        }

        private void Deliver(Type senderType, Type argsType, string message, object sender, object args)
        {
            List<Subscription> matches;
            lock (_subscriptions)
            {
                // ToList takes a snapshot, so changes to the list during callbacks do not affect
                // this loop.
                matches = _subscriptions.Where(s => s.SenderType == senderType && s.ArgsType == argsType && s.Message == message).ToList();
            }

            foreach (var subscription in matches)
            {
                // An exception from one callback stops the callbacks after it.
                subscription.Callback(sender, args);
            }
        }
    }
}
