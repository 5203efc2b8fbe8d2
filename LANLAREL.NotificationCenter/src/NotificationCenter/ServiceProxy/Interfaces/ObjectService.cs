/*
 * Holds process-wide shared objects in static fields: the log service, a LogEventAgent, one
 * EventHub exposed as EventBus, and a plain object used as a common event sender.
 */
namespace NotificationCenter.ServiceProxy.Interfaces
{
    internal class ObjectService
    {
        public static readonly LogService LogService = new LogService();
        public static LogEventAgent LogEvent = new LogEventAgent();
        public static readonly object GlobalSender = new object();
        private static EventHub eventManager = new EventHub();

        public static EventHub EventBus
        {
            get
            {
                return eventManager;
            }
        }
    }
}
