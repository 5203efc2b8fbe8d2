/*
 * Sends click, custom and notification telemetry events to a local service over a WCF named-pipe
 * channel. Each Log method first obtains the channel from Proxy, copies its arguments into a
 * request object and returns the service's Response; optional fields left out are sent as null.
 * The channel is built lazily and rebuilt only when it is null or Faulted. An authentication
 * timeout while building it becomes LANLARELUnavailableException, and other failures reach the
 * caller.
 */
using System.ServiceModel;
using Torritix.Client.Framework.Security.Client;
using Torritix.Tribbles.Plugins.AppTelemetry.Capabilities;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;


namespace LANLAREL.SDK
{
    class LANLARELApptelemetryService
    {
        private static object lockObj = new object();
        private IAppTelemetryApi safeProxy;
        /// <summary>
        /// Creates the channel on first use and reuses it until it faults; the lock is static, so all
        /// instances share it.
        /// </summary>
        private IAppTelemetryApi Proxy
        {
            get
            {
                lock (lockObj)
                {
                    // A channel that is Closed, or in any state other than Faulted, is returned
                    // unchanged, so only a fault leads to a new channel.
                    if (safeProxy == null || ((ICommunicationObject)safeProxy).State == CommunicationState.Faulted)
                    {
                        // Get the pipe address of this service
                        string address = "net.pipe://localhost/Torritix Foundation Services/Internal/AppTelemetry/IAppTelemetryApi";

                        try
                        {
                            safeProxy = new ClientAgentFactory<IAppTelemetryApi>(address, null, null).CreateChannel();
                        }
                        catch (AppAuthenticationTimoutException)
                        {
                            throw new LANLARELUnavailableException();
                        }
                    }

                    return safeProxy;
                }
            }
        }

        public Response LogClickEvent(string clickItemName, string itemName, string appVersion = null, string apiKey = null, string secretKey = null)
        {
            // The proxy is fetched before the request is built, so an unavailable service throws
            // before any object is created.
            var proxy = Proxy;

            var clickEvent = new ClickEventObj();
            clickEvent.ClickItemName = clickItemName;
            clickEvent.ItemName = itemName;
            clickEvent.AppVersion = appVersion;
            clickEvent.ApiKey = apiKey;
            clickEvent.SecretKey = secretKey;
            return proxy.LogClickEvent(clickEvent);
        }

        public Response LogCustomEvent(string eventName, string eventData, string appVersion = null, string apiKey = null, string secretKey = null)
        {
            var proxy = Proxy;

            var eventObj = new CustomEventObj();
            eventObj.EventName = eventName;
            eventObj.EventData = eventData;
            eventObj.AppVersion = appVersion;
            eventObj.ApiKey = apiKey;
            eventObj.SecretKey = secretKey;

            return proxy.LogCustomEvent(eventObj);
        }

        public Response LogNotificationEvent(string name, string text, string appVersion = null, string apiKey = null, string secretKey = null)
        {
            var proxy = Proxy;

            var notification = new NotificationEventObj();
            notification.NotificationName = name;
            notification.NotificationText = text;
            notification.AppVersion = appVersion;
            notification.ApiKey = apiKey;
            notification.SecretKey = secretKey;

            return proxy.LogNotificationEvent(notification);
        }
    }
}
