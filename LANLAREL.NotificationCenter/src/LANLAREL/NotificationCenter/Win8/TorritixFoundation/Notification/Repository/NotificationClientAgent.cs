/*
 * Keeps a subscription to notification change callbacks and turns each callback into events on the
 * shared event bus. Subscribe creates a new NotificationEvent client when there is none or it is
 * not Opened, and registers OnNotificationChanged as its callback. StartAsync runs that
 * subscription on a long-running task with failures only logged, and Stop cancels the shared token
 * and disposes the client. Change callbacks are handed to the thread pool before anything is
 * published.
 */
using Torritix.Client.Framework;
using Torritix.Foundation.Plugins.Notification;
using LANLAREL.SDK.Notification;
using log4net;
using NotificationCenter.ServiceProxy.Interfaces;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Torritix.Foundation.Common.Utils;

namespace LANLAREL.NotificationCenter.Win8.TorritixFoundation.Notification.Repository
{
    class NotificationClientAgent
    {
        /// <summary>
        /// Static and never replaced: after Stop cancels it, any later StartAsync on any instance
        /// passes a cancelled token, and a task started with an already cancelled token does not
        /// run.
        /// </summary>
        private static readonly CancellationTokenSource CancelSubscriptionChannelTokenSource = new CancellationTokenSource();
        private const int ChannelHeartBeatInterval = 120000;
        
        private const int ChannelErrorRetryInterval = 5000;

        private NotificationEvent subscribeClient;
        private bool isSubscriptionChannelOpen;

        private ILog logger;

        #region Constructor
        public NotificationClientAgent()
        {
            logger = ObjectService.LogService.Logger;
        }

        #endregion

        public void Subscribe()
        {
            if (subscribeClient == null || subscribeClient.State != CommunicationState.Opened)
            {
                subscribeClient = new NotificationEvent();
                subscribeClient.FireNotificationEvent = new NotificationEvent.DelegateNotificationEvent(OnNotificationChanged);
                subscribeClient.Connect(NotificationConstant.AppId);
            }

            // The flag only limits the success log to the first subscription; nothing here resets
            // it.
            if (!isSubscriptionChannelOpen)
            {
                isSubscriptionChannelOpen = true;
                logger.Debug("Successfully subscribed");
            }
        }

        public void SubscribeWithNoException()
        {
            Tryblock.Run(() =>
            {
                Subscribe();
            }, null,
            ex =>
            {
                logger.Info("Subscribe failed: " + ex.Message);
            });
        }

        public void StartAsync()
        {
            Task.Factory.StartNew(SubscribeWithNoException, CancelSubscriptionChannelTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void Stop()
        {
            Tryblock.Run(() =>
            {
                CancelSubscriptionChannelTokenSource.Cancel();
                if (subscribeClient != null)
                {
                    subscribeClient.Dispose();
                }
            });
        }

        public void OnNotificationAdd(string id)
        {

        }

        public void OnNotificationTypeChanged(string id)
        {
            
        }

        public void OnNotificationChanged(NotificationChangeType type, List<string> ids)
        {
            logger.Info("Received notification changed event from notification.");
            // Null ids become an empty list, so the arrays in the published events are never null.
            ids = ids ?? new List<string>();

            ThreadPool.QueueUserWorkItem(_ =>
                {
                    // Add and Update produce a NewNotificationReceivedEvent followed by a
                    // LocalNotificationStateChangedEvent; any other change type produces only the
                    // latter. Each event gets its own array copy.
                    if (type == NotificationChangeType.Add || NotificationChangeType.Update == type)
                    {
                        ObjectService.EventBus.Publish(this, new NewNotificationReceivedEvent() { Ids = ids.ToArray() });
                    }

                    ObjectService.EventBus.Publish(this, new LocalNotificationStateChangedEvent() { Ids = ids.ToArray(), ChangeType = type });
                });
        }

        public void OnShutdown()
        {
            // Invoke blocks the calling thread until Shutdown has run on the UI dispatcher.
            Application.Current.Dispatcher.Invoke(Application.Current.Shutdown);
        }

        public class NewNotificationReceivedEvent
        {
            public string[] Ids { get; set; }

        }

        public class LocalNotificationStateChangedEvent
        {
            public string[] Ids { get; set; }
            public NotificationChangeType ChangeType { get; set; }
        }

    }
}
