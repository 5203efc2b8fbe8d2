/*
 * Holds the agent's shared objects in static members so any class can reach the same logger, event
 * hub, proxies and feature flags. Most getters build their object on first read and keep it in a
 * static field, so later reads return that same instance. The event hub is created when the type
 * initializes instead. Feature has no default and stays null until something assigns it, which
 * SystemInfoProxy.LoadSupportFeatures does once the service layer answers.
 */
using System;
using LANLAREL.Common.Agent.Proxy;
 
using log4net;

namespace LANLAREL.Common.Agent.Modules
{
    internal class ObjectService
    {
        private static EventHub eventManager = new EventHub();
        private static NotificationEventProxy notificationEventProxy = null;
        private static NotificationProxy notificationProxy = null;
        private static FeatureSupport featureSupport = null;
        private static SystemInfoProxy systemInfoProxy = null;
        private static ActionCenterPusher actionCenterPusher = null;
        private static LogEventAgent logEvent = null;
        public static object GlobalSender = new Object();

        public static LogEventAgent LogEvent
        {
            get
            {
                if( logEvent == null )
                {
                    logEvent = new LogEventAgent();
                }
                return logEvent;
            }
        }
        public static SystemInfoProxy SystemInfoProxy
        {
            get
            {
                if( systemInfoProxy == null )
                {
                    systemInfoProxy = new SystemInfoProxy();
                }
                return systemInfoProxy;
            }
        }
        private static ILog logger;
        /// <summary>
        /// Fetched from LogModule on first read; SystemInfoProxy's constructor reads it, so
        /// building that proxy also creates the logger.
        /// </summary>
        public static ILog Logger
        {
            get
            {
                if( logger == null )
                {
                    logger = LogModule.GetLogger();
                }
                return logger;
            }
        }

        /// <summary>
        /// Unlike the other getters this never creates anything: the hub already exists from type
        /// initialization.
        /// </summary>
        public static EventHub EventBus
        {
            get { return eventManager; }
        }

        public static NotificationEventProxy NotificationEventProxy
        {
            get
            {
                if( notificationEventProxy == null )
                {
                    notificationEventProxy = new NotificationEventProxy();
                }
                return notificationEventProxy;
            }
        }

        public static NotificationProxy NotificationProxy
        {
            get
            {
                if( notificationProxy == null )
                {
                    notificationProxy = new NotificationProxy();
                }
                return notificationProxy;
            }
        }

        /// <summary>
        /// No lazy creation here: readers get null until LoadSupportFeatures has stored its result.
        /// </summary>
        public static FeatureSupport Feature
        {
            get
            {
                return featureSupport;
            }
            set
            {
                featureSupport = value;
            }
        }

        

        /// <summary>
        /// Takes the shared ActionCenterPusher.Default rather than constructing one and caches it;
        /// if Default is null, the next read asks again.
        /// </summary>
        public static ActionCenterPusher ActionCenterPusher{
            get
            {
                if( actionCenterPusher == null){
                    actionCenterPusher = ActionCenterPusher.Default;
                }
                return actionCenterPusher;
            }
        }
    }
}
