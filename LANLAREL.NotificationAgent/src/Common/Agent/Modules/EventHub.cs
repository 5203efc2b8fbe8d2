/*
 * An in-process publish and subscribe bus: each subscriber registers a delegate for a type, and
 * Publish<T> calls every delegate whose registered type is assignable from T. Subscriptions are
 * tied to a weak reference to the sender, so Cleanup drops entries whose sender was collected at
 * the start of each publish or unsubscribe. All list access happens under one lock, and handlers
 * run inside it on the publishing thread.
 */
namespace LANLAREL.Common.Agent.Modules
{
    using System.Collections.Generic;
    using System.Linq;
    using log4net;
    using LANLAREL.Common.Agent;

    internal class EventHub
    {
        internal object locker = new object();
        internal List<Handler> handlers = new List<Handler>();

        private static ILog logger = ObjectService.Logger;

        public void Publish<T>(object sender, T data = default(T))
        {
            lock (locker)
            {
                Cleanup();
                // The list is copied before the loop, so a handler that subscribes or unsubscribes
                // during the call doesn't break it, since the lock is reentrant on the same
                // thread. A handler registered for object receives every publish.
                foreach (var h in this.handlers.Where(a => a.Type.IsAssignableFrom(typeof(T))).ToList())
                {
                    try
                    {
                        var action = h.Action as System.Action<T>;
                        // If the stored delegate can't be cast to Action<T>, action is null and
                        // the call throws NullReferenceException, which is logged just like one
                        // thrown inside the handler; any other exception leaves Publish.
                        action(data);
                    }
                    catch (System.NullReferenceException ex)
                    {
                        logger.Error(ex);
                    }
                }

                Util.RestrictMemorySet();
            }
        }

        public void Subscribe<T>(object sender, System.Action<T> handler)
        {
            lock (locker)
            {
                handlers.Add(new Handler
                {
                    Action = handler,
                    Sender = new System.WeakReference(sender),
                    Type = typeof(T),
                });
            }
        }

        public void Unsubscribe(object sender)
        {
            lock (locker)
            {
                Cleanup();
                var matchedHandlers = from a in handlers
                                      where Equals(a.Sender.Target, sender)
                                      select a;

                foreach (var h in matchedHandlers.ToList())
                {
                    handlers.Remove(h);
                }
            }
        }

        public void Unsubscribe<T>(object sender, System.Action<T> handler = null)
        {
            lock (locker)
            {
                Cleanup();
                var matchedHandlers = from a in handlers
                                      where Equals(a.Sender.Target, sender) && a.Type == typeof(T)
                                      select a;

                if (handler != null)
                {
                    matchedHandlers = from a in matchedHandlers
                                      where a.Action.Equals(handler)
                                      select a;
                }

                foreach (var h in matchedHandlers.ToList())
                {
                    handlers.Remove(h);
                }
            }
        }

        internal void Cleanup()
        {
            var garbages = from a in handlers
                           where !a.Sender.IsAlive
                           select a;

            foreach (var garbage in garbages.ToList()) handlers.Remove(garbage);
        }

        internal class Handler
        {
            public object Action { get; set; }

            public System.WeakReference Sender { get; set; }

            public System.Type Type { get; set; }
        }
    }
}
