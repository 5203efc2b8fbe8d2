using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace NotificationCenter.ServiceProxy.Interfaces
{
    class EventHub
    {
        private static ILog logger = ObjectService.LogService.Logger;

        internal object locker = new object();
        internal List<Handler> handlers = new List<Handler>();

        /// <summary>
        /// Handlers whose subscribed type is T or a base of T are called, all while the lock is
        /// held, so a handler that publishes again re-enters on the same thread; they are taken
        /// from a copy of the list, which such a handler may change.
        /// </summary>
        public void Publish<T>(object sender, T data = default(T))
        {
            lock (locker)
            {
                // Drops handlers whose sender has been collected before dispatching.
                Cleanup();

                foreach (Handler handler in handlers.Where(a =>
                {
                    return a.Type.IsAssignableFrom(typeof(T));
                }).ToList())
                {
                    try
                    {
                        // The cast yields null when the handler was registered for a base type,
                        // and the call then throws NullReferenceException, which is logged as an
                        // error; other exceptions reach the caller.
                        Action<T> action = handler.Action as Action<T>;

                        action.Invoke(data);
                    }
                    catch (NullReferenceException ex)
                    {
                        logger.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the sender weakly but the action strongly; the handler stays until its sender is
        /// collected or unsubscribed.
        /// </summary>
        public void Subscribe<T>(object sender, Action<T> handler)
        {
            lock (locker)
            {
                handlers.Add(new Handler
                {
                    Action = handler,
                    Sender = new WeakReference(sender),
                    Type = typeof(T)
                });
            }
        }

        public void Unsubscribe(object sender)
        {
            lock (locker)
            {
                Cleanup();

                // A sender collected after Cleanup has a null Target, which matches no sender.
                var removing = handlers.Where(a => Equals(a.Sender.Target, sender));

                foreach (var item in removing.ToList())
                {
                    handlers.Remove(item);
                }
            }
        }

        public void Unsubscribe<T>(object sender, Action<T> handler = null)
        {
            lock (locker)
            {
                Cleanup();

                var removing = handlers.Where(a => Equals(a.Sender.Target, sender) && a.Type == typeof(T));

                if (handler != null)
                {
                    // Matches only the same delegate; with no handler given, every handler of type
                    // T for the sender is removed.
                    removing = removing.Where(a => a.Action.Equals(handler));
                }

                foreach (var item in removing.ToList())
                {
                    handlers.Remove(item);
                }
            }
        }

        internal void Cleanup()
        {
            var removing = handlers.Where(a => !a.Sender.IsAlive);

            foreach (var item in removing.ToList())
            {
                handlers.Remove(item);
            }
        }

        internal class Handler
        {
            public object Action { get; set; }

            public WeakReference Sender { get; set; }

            public Type Type { get; set; }
        }
    }
}
