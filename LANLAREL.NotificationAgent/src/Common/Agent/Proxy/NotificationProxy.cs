/*
 * Calls NotificationService to fetch unacted notifications for CommonConst.AppId and to mark a
 * notification read. Each call creates a new service proxy and aborts it in a finally block,
 * whether the call succeeds or fails. Failures are logged at Info and not rethrown.
 */
namespace LANLAREL.Common.Agent.Proxy
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using Torritix.Foundation.Plugins.Notification;
    using LANLAREL.SDK.Notification;
    using log4net;
    using LANLAREL.Common.Agent.Modules;

    internal class NotificationProxy
    {
        private ILog log;
        private string myAppID = LANLAREL.UI.Configuration.MyAppId;

        public NotificationProxy()
        {
            this.log = LogModule.GetLogger();
        }

        public List<NotificationItem> GetNotificationList()
        {
            return SinkAPIGetNotificationOnClient(NotificationActionState.Unacted);
        }

        public void TakeAction(string id)
        {
            NotificationService proxy = new NotificationService();
            try
            {
                // The id is marked Read; if the call fails the state stays unchanged and only a
                // log line records it.
                proxy.SetActionState(id, NotificationActionState.Read);
            }
            catch (Exception e)
            {
                this.log.Info(string.Format("ERROR: Failed to mark the notification read. {0}", e.Message));
            }
            finally
            {
                if (proxy != null)
                {
                    proxy.Abort();
                }
            }
        }

        private List<NotificationItem> SinkAPIGetNotificationOnClient(NotificationActionState state)
        {
            NotificationService proxy = new NotificationService();
            try
            {
                // The finally block still aborts the proxy after this result is obtained and
                // before it is returned.
                return proxy.GetNotificationOnClient(state, CommonConst.AppId);
            }
            catch (Exception e)
            {
                this.log.Info(string.Format("ERROR: Failed to unregister apps. {0}", e.Message));
            }
            finally
            {
                if (proxy != null)
                {
                    proxy.Abort();
                }
            }

            // Reached only when the service call throws, so callers get an empty list, never null.
            return new List<NotificationItem>();
        }
    }
}
