/*
 * Sends click, custom and notification telemetry events to the local Foundation Services
 * AppTelemetry endpoint over a named pipe. Each Log method first reads Proxy, which creates the
 * WCF channel on first use and reuses it after that. It then wraps its arguments in the matching
 * event object and returns the service's Response.
 */
using Torritix.Client.Framework.Security.Client;
using Torritix.Tribbles.Plugins.AppTelemetry.Capabilities;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using System.ServiceModel;

namespace LANLAREL.SDK
{
    class LANLARELApptelemetryService
    {
        private IAppTelemetryApi safeProxy = null;

        private IAppTelemetryApi Proxy
        {
            get
            {
                if (safeProxy == null)
                {
                    //client UI process to server process
                    var baseUri = "net.pipe://localhost/Torritix Foundation Services/Internal/AppTelemetry/IAppTelemetryApi";
                    try
                    {
                        var factory = new ClientAgentFactory<IAppTelemetryApi>(
                            baseUri,
                            null);
                        safeProxy = factory.CreateChannel();
                    }
                    catch (AppAuthenticationTimoutException)
                    {
                        // An authentication timeout while creating the channel is reported as
                        // LANLARELUnavailableException. Other exceptions pass through unchanged
                        // and leave safeProxy null, so the next call tries again.
                        throw new LANLARELUnavailableException();
                    }

                }
                // Once set, the channel is kept for this object's lifetime; nothing in this class
                // clears or closes it.
                return safeProxy;
            }
        }

        public Response LogClickEvent(string clickItemName, string itemName, string appVersion = null, string apiKey = null, string secretKey = null)
        {
            // Proxy is read before the event object is built, so an unavailable service fails the
            // call up front. Optional arguments that are left out are set to null on the event
            // object.
            var proxy = Proxy;
            var clickEvent = new ClickEventObj
            {
                ClickItemName = clickItemName,
                ItemName = itemName,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            };
            return proxy.LogClickEvent(clickEvent);
        }

        public Response LogCustomEvent(string eventName, string eventData, string appVersion = null, string apiKey = null, string secretKey = null)
        {
            var proxy = Proxy;
            var eventObj = new CustomEventObj
            {
                EventName = eventName,
                EventData = eventData,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            };
            return proxy.LogCustomEvent(eventObj);
        }

        public Response LogNotificationEvent(string name, string text, string appVersion = null, string apiKey = null, string secretKey = null)
        {
            var proxy = Proxy;
            var notification = new NotificationEventObj
            {
                NotificationName = name,
                NotificationText = text,
                AppVersion = appVersion,
                ApiKey = apiKey,
                SecretKey = secretKey
            };
            return proxy.LogNotificationEvent(notification);
        }
    }
}
