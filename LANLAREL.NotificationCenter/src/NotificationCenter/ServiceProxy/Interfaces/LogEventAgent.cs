/*
 * Sends custom and click telemetry events through one shared service instance and keeps the result
 * a Response in every case. Each method starts with a response marked unsuccessful and replaces it
 * only when the service call returns; a failure goes to a handler that logs it.
 */
using LANLAREL.SDK;
using log4net;
using NotificationCenter.ServiceProxy.Interfaces;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using Torritix.Client.Framework;

namespace NotificationCenter.ServiceProxy.Interfaces
{
    public class LogEventAgent
    {
        private ILog logger;

        private ILog Logger
        {
            get {
                // The logger is looked up on first use, so the log service is read only when an
                // error is actually logged.
                if (logger == null)
                {
                    logger = ObjectService.LogService.Logger;
                }
                return logger;
            }
        }

        LANLARELApptelemetryService service = new LANLARELApptelemetryService();
        /// <summary>
        /// Returns a response marked unsuccessful when the call throws; only the message is logged.
        /// </summary>
        public Response SendLogCustomEvent(string eventName, string eventValue)
        {
            var response = new Response();
            response.IsLoggingSuccessful = false;

            Tryblock.Run(() =>
            {
                response = service.LogCustomEvent(eventName, eventValue);
            }, null,
                ex =>
                {
                    Logger.Error(ex.Message);
                });

            return response;
        }

        public Response LogClickEvent(string clickItemName, string itemName)
        {
            var response = new Response();
            // This unsuccessful default is what the caller gets if the click call throws.
            response.IsLoggingSuccessful = false;

            Tryblock.Run(() =>
            {
                response = service.LogClickEvent(clickItemName, itemName);
            }, null,
                ex =>
                {
                    // This passes the whole exception to the logger, where SendLogCustomEvent logs
                    // only its message.
                    Logger.Error(ex);
                });
            return response;
        }
    }
}
