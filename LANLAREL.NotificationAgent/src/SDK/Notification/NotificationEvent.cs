/*
 * A duplex client for the notification subscription service that passes itself as the callback
 * InstanceContext, so the service's OnNotificationChanged and OnShutdown calls land on this
 * object. Connect and Disconnect create the channel on first use and forward to it. Changes are
 * passed on through the FireNotificationEvent delegate.
 */
using System;
using System.Collections.Generic;
using Torritix.Foundation.Plugins.Notification;
using Torritix.Client.Framework;
using Torritix.Client.Framework.Security.Client;
using System.Runtime.ExceptionServices;
using System.ServiceModel;

namespace LANLAREL.SDK.Notification
{
    public class NotificationEvent : INotificationSubscriptionAPI, INotificationEvent, IDisposable
    {
        public delegate void DelegateNotificationEvent(NotificationChangeType type, List<string> ids);
        public DelegateNotificationEvent FireNotificationEvent = null;
        private INotificationSubscriptionAPI client;
 
        private string baseUri = "net.pipe://localhost/Torritix Foundation Services/Notification/INotificationSubscriptionAPI";

        public NotificationEvent()
        {

        }

        private INotificationSubscriptionAPI Proxy
        {
            get
            {
                if (null == client)
                {
                    var factory = new ClientAgentFactory<INotificationSubscriptionAPI>(baseUri, new InstanceContext(this));
                    Tryblock.Run(() =>
                    {
                        client = factory.CreateChannel();

                    }, null, ex =>
                    {
                        // When CreateChannel fails, the field is cleared so the next read tries
                        // again, and the exception is rethrown with its original stack trace kept.
                        if (client != null)
                        {
                            client = null;
                        }
                        ExceptionDispatchInfo.Capture(ex).Throw();
                    });
                }
                return client;
            }
        }

        public CommunicationState State
        {
            // Reports Created until a channel exists.
            get { return client == null ? CommunicationState.Created : ((ICommunicationObject)client).State; }
        }

        public void Dispose()
        {
            // Abort ends the channel without a graceful close; the field is kept, so State then
            // reports Closed.
            if (client != null)
                ((ICommunicationObject)client).Abort();
        }

        public void Connect(string appId)
        {
            Proxy.Connect(appId);
        }

        public void Disconnect(string appId)
        {
            Proxy.Disconnect(appId);
        }

        public void OnNotificationChanged(NotificationChangeType type, List<string> ids)
        {
            if (FireNotificationEvent != null)
            {
                // This runs from the service callback, and with no delegate assigned the change is
                // dropped.
                FireNotificationEvent(type,ids);
            }
        }

        public void OnShutdown()
        {
           
        }

    }
}
