/*
 * Keeps a subscription to notification change events and republishes them on
 * ObjectService.EventBus. StartAsync runs Subscribe on a long-running task. Subscribe creates and
 * connects a NotificationEvent client with CommonConst.AppId when none is open, and registers
 * OnNotificationChanged as its callback. OnNotificationChanged maps each change type to event
 * objects and publishes them from a pool thread. Stop cancels the shared token and disposes the
 * client.
 */
namespace LANLAREL.Common.Agent.Proxy
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Torritix.Foundation.Plugins.Notification;
    using LANLAREL.SDK.Notification;
    using LANLAREL.Common.Agent.Modules;

    internal class NotificationEventProxy
    {
        private const int ChannelHeartBeatInterval = 1000 * 60 * 2; // 2 minutes.
        private const int ChannelErrorRetryInterval = 1000 * 5; // 5 seconds.

        #region Fields

        private NotificationEvent subscribeClient;

        private bool isSubscriptionChannelOpen = false;
        /// <summary>
        /// Static, so all instances share it. After Stop cancels it, a later StartAsync gets a task
        /// that is cancelled before Subscribe runs.
        /// </summary>
        private static readonly CancellationTokenSource CancelSubscriptionChannelTokenSource = new CancellationTokenSource();
        private log4net.ILog logger = ObjectService.Logger;

        #endregion Fields

        #region Public methods

        public void StartAsync()
        {
            Task.Factory.StartNew(() =>
            {
                this.Subscribe();
            }, CancelSubscriptionChannelTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void Stop()
        {
            try
            {
                // Cancelling only prevents a task that has not started; Subscribe does not check
                // the token.
                CancelSubscriptionChannelTokenSource.Cancel();
                if (subscribeClient != null)
                {
                    subscribeClient.Dispose();
                }
            }
            catch
            {
            }
        }

        public void OnNotificationAdd(string id)
        {
        }

        public void OnNotificationTypeChanged(string id)
        {
        }

        public void OnNotificationChanged(NotificationChangeType type, System.Collections.Generic.List<string> ids)
        {
            logger.Info("Received notification changed event from notification. type=" + type);
            // A null list is replaced so the ToArray calls in the pool callback do not throw.
            ids = ids ?? new System.Collections.Generic.List<string>();

            ThreadPool.QueueUserWorkItem(_ =>
            {
                // Example: type Add with ids ["a"] publishes a received event and then a
                // state-changed event, each with its own array holding "a".
                if (NotificationChangeType.Add == type || NotificationChangeType.None == type)
                {
                    ObjectService.EventBus.Publish(this, new Events.NewNotificationReceivedEvent { Ids = ids.ToArray() });
                }

                // ActionState publishes the read event without ids; every type, including both
                // above, ends with the state-changed event.
                if (NotificationChangeType.ActionState == type)
                {
                    ObjectService.EventBus.Publish(this, new Events.NewNotificationReadEvent());
                }

                ObjectService.EventBus.Publish(this, new Events.LocalNotificationStateChangedEvent { Ids = ids.ToArray() });
            });
        }

        public void OnShutdown()
        {
        }

        #endregion Public methods

        #region Private methods

        private void Subscribe()
        {
            // The post-increment check passes for 0, 1 and 2, so there are at most four connect
            // attempts. CommonConst.TryInterval passes between failed attempts, and the loop gives
            // up silently after the last one.
            const int maxRetryCount = 3;
            int retryCount = 0;
            do
            {
                try
                {
                    // An already open client is kept; otherwise a new one replaces it and is wired
                    // to OnNotificationChanged before connecting.
                    if (subscribeClient == null || subscribeClient.State != CommunicationState.Opened)
                    {
                        subscribeClient = new NotificationEvent();
                        subscribeClient.FireNotificationEvent = new NotificationEvent.DelegateNotificationEvent(OnNotificationChanged);
                        subscribeClient.Connect(CommonConst.AppId);
                    }

                    if (!isSubscriptionChannelOpen)
                    {
                        this.logger.Debug("Subscribe sink engine notification event successfully.");
                    }

                    break;
                }
                catch (Exception e)
                {
                    this.logger.DebugFormat("ERROR: Details {0},{1}", e.Message, e.StackTrace);
                    this.logger.Info("Failed to subscribe sink engine service.");
                    Thread.Sleep(CommonConst.TryInterval);
                    // In a do-while loop, continue jumps to the retry check, not straight back to
                    // the top.
                    continue;
                }
            }
            while (retryCount++ < maxRetryCount);
        }
        #endregion Private methods

        /// <summary>
        /// Payload types published on the event bus by OnNotificationChanged.
        /// </summary>
        public class Events
        {
            public class NewNotificationReadEvent
            {
            }

            public class NewNotificationReceivedEvent
            {
                public string[] Ids { get; set; }
            }

            public class LocalNotificationStateChangedEvent
            {
                public string[] Ids { get; set; }
            }
        }
    }
}
