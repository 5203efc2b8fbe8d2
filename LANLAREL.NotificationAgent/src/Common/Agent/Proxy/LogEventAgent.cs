/*
 * Sends usage telemetry through LANLARELApptelemetryService and logs the result. Each method
 * creates a new service, sends one custom or click event, then logs at Info on success or at Error
 * with ErrorDetails on failure. The two methods taking arguments catch any exception and log only
 * its message. The two systray methods have no try block, so failures building the service or
 * sending reach the caller. The logger comes from LogModule.GetLogger, which reconfigures log4net
 * each time an agent is created.
 */
namespace LANLAREL.Common.Agent.Proxy
{
    using log4net;
    using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
    using LANLAREL.Common.Agent.Modules;
    using LANLAREL.SDK;
    using System;

    internal class LogEventAgent
    {
        private ILog log;

        public LogEventAgent()
        {
            this.log = LogModule.GetLogger();
        }

        internal void SendAutoUnregisteredDAWSEventAction(string appId)
        {
            // The event name is fixed; the app id goes out as the event's text.
            string eventName = "CI-Auto-UnRegister";
            string notificationText = appId;

            try
            {
                LANLARELApptelemetryService service = new LANLARELApptelemetryService();

                Response result = service.LogCustomEvent(eventName, notificationText);

                if (!result.IsLoggingSuccessful)
                {
                    string failMessage = "SystrayUI:A LogCustomEvent is sent when LANLAREL Systray is sent. EventName = " + eventName + " , " + notificationText + " failed.Errormessage:";
                    this.log.Error(failMessage + result.ErrorDetails);
                }
                else
                {
                    string successMessage = "SystrayUI:A LogCustomEvent is sent when LANLAREL Systray is sent. EventName = " + eventName + " , " + notificationText + " successfully!";
                    this.log.Info(successMessage);
                }
            }
            catch (Exception e)
            {
                // Only the message is logged here, without the stack trace.
                this.log.Error(e.Message);
            }
        }

        internal void SendLaunchClickEvent(string clickItem, string itemName)
        {
            try
            {
                LANLARELApptelemetryService service = new LANLARELApptelemetryService();
                // A result that comes back without success is logged with its ErrorDetails; only
                // thrown exceptions reach the catch.
                Response result = service.LogClickEvent(clickItem, itemName);
                if (!result.IsLoggingSuccessful)
                {
                    string failMessage = "SystrayUI:A LogClickEvent is sent when LANLAREL Systray is sent. ClickItem = " + clickItem + " itemName = " + itemName + " failed.Errormessage:";
                    this.log.Error(failMessage + result.ErrorDetails);
                }
                else
                {
                    string successMessage = "SystrayUI:A LogClickEvent is sent when LANLAREL Systray is sent. ClickItem = " + clickItem + " itemName = " + itemName + " successfully!";

                    this.log.Info(successMessage);
                }
            }
            catch (Exception e)
            {
                this.log.Error(e.Message);
            }
        }

        internal void SendLANLARELSystrayStartedEvent()
        {
            string eventName = "LANLARELSystray";
            string notificationText = "Started";
            // Without a try block, an exception here propagates to whoever started the systray.
            LANLARELApptelemetryService service = new LANLARELApptelemetryService();

            Response result = service.LogCustomEvent(eventName, notificationText);

            if (!result.IsLoggingSuccessful)
            {
                this.log.Error(result.ErrorDetails);
                return;
            }
            else
            {
                var successMessage = "CustomEvent: LANLAREL Systray is loaded. EventName = " + eventName + " NotificationText = " + notificationText + ".";
                this.log.Info(successMessage);
            }
        }

        private void SendLANLARELSystrayClickEvent()
        {
            string clickItem = "LANLARELSystray";
            LANLARELApptelemetryService service = new LANLARELApptelemetryService();

            // A single space is sent as the item name.
            Response result = service.LogClickEvent(clickItem, " ");
            if (!result.IsLoggingSuccessful)
            {
                this.log.Error(result.ErrorDetails);
                return;
            }
            else
            {
                var successMessage = "ClickEvent: LANLAREL Systray. EventName = " + clickItem + ".";

                this.log.Info(successMessage);
            }
        }
    }
}
