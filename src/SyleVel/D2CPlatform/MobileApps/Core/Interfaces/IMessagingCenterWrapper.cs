/*
 * Publish/subscribe contract with and without an argument type; only the form with an argument
 * type has an unsubscribe, taking the same type arguments and message as its Subscribe.
 */
using System;

namespace SyleVel.D2CPlatform.MobileApps.Core.Interfaces
{
    /// <summary>
    /// Publish/subscribe keyed by sender type, argument type and message text.
    /// </summary>
    public interface IMessagingCenterWrapper
    {
        void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;

        void Send<TSender>(TSender sender, string message) where TSender : class;

        void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback) where TSender : class;

        void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback) where TSender : class;

        void UnSubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class;
    }
}
