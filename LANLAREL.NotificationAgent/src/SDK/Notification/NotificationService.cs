/*
 * A client for the local notification retrieve service: each public call goes through
 * ProxyRetrieve, which creates the WCF channel on first use and caches it. Faults of type
 * FaultException<FaultInformation> are rethrown as NotificationException carrying the fault's
 * message, while other exceptions, such as communication errors, pass through unchanged. Abort
 * tears down the cached channel and clears it, so the next call builds a fresh one, and Dispose
 * just calls Abort.
 */
using System;
using System.Collections.Generic;
using Torritix.Foundation.Plugins.Notification;
using Torritix.Client.Framework.Security.Client;
using System.ServiceModel;

namespace LANLAREL.SDK.Notification
{
    public class NotificationService : IDisposable
    {
        private INotificationRetrieveAPI safeProxyRetrieve;

        private string baseUri = "net.pipe://localhost/Torritix Foundation Services/Notification/INotificationRetrieveAPI";

        private INotificationRetrieveAPI ProxyRetrieve
        {
            get
            {
                if (safeProxyRetrieve == null)
                {
                    var factory = new ClientAgentFactory<INotificationRetrieveAPI>(baseUri);
                    // If CreateChannel throws, the field stays null and the next call retries.
                    safeProxyRetrieve = factory.CreateChannel();
                }

                return safeProxyRetrieve;
            }
        }

        public void Delete(string id)
        {
            try
            {
                ProxyRetrieve.Delete(id);
            }
            catch (FaultException<FaultInformation> ex)
            {
                // Only the detail message is kept; the original fault is not attached as the inner
                // exception.
                throw new NotificationException(ex.Detail.Message);
            }
        }

        public void SetActionState(string id, NotificationActionState state)
        {
            try
            {
                ProxyRetrieve.SetActionState(id, state);
            }
            catch (FaultException<FaultInformation> ex)
            {
                throw new NotificationException(ex.Detail.Message);
            }
        }

        public NotificationActionState GetActionState(string id)
        {
            // UnKnown is never returned, because a fault throws and otherwise the service's value
            // replaces it.
            var state = NotificationActionState.UnKnown;
            try
            {
                state = ProxyRetrieve.GetActionState(id);
            }
            catch (FaultException<FaultInformation> ex)
            {
                
                throw new NotificationException(ex.Detail.Message);
            }
            return state;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag is not read, so both paths only abort the channel; calling this
            // again is harmless because Abort checks for null.
            Abort();
        }

        public void Archive(string id)
        {
            try
            {
                ProxyRetrieve.Archive(id);
            }
            catch (FaultException<FaultInformation> ex)
            {
                throw new NotificationException(ex.Detail.Message);
            }
        }

        public void DeleteCache()
        {
            try
            {
                ProxyRetrieve.DeleteCache();

            }
            catch (FaultException<FaultInformation> ex)
            {
                throw new NotificationException(ex.Detail.Message);
            }
        }

        public List<NotificationItem> GetNotificationOnClient(NotificationActionState state, string appId)
        {
            List<NotificationItem> list = null;
            try
            {
                // Returns the service's list as received, with no filtering or copying here.
                list = ProxyRetrieve.GetNotificationOnClient(state, appId);
            }
            catch (FaultException<FaultInformation> ex)
            {
                throw new NotificationException(ex.Detail.Message);
            }
            return list;
        }

        public List<NotificationSettingItem> GetRemindMeLaterListItem()
        {
            List<NotificationSettingItem> list = null;
            try
            {
                list = ProxyRetrieve.GetRemindMeLaterListItem();
            }
            catch (FaultException<FaultInformation> ex)
            {
                throw new NotificationException(ex.Detail.Message);
            }
            return list;
        }

        public void ResetsNewNotification()
        {
            try
            {
                ProxyRetrieve.ResetsNewNotification();
            }
            catch (FaultException<FaultInformation> ex)
            {
                throw new NotificationException(ex.Detail.Message);
            }
        }

        public void Abort()
        {
            if(safeProxyRetrieve != null)
                ((ICommunicationObject)safeProxyRetrieve).Abort();
            // Clearing the field lets ProxyRetrieve build a new channel on the next call, so Abort
            // also works as a reset after a fault.
            safeProxyRetrieve = null;
        }
    }
}
