/*
 * Wraps a log4net logger named after LogService and loads log4net's XML configuration in the
 * constructor.
 */
using log4net;

using log4net.Config;

namespace NotificationCenter.ServiceProxy.Interfaces
{
    public class LogService
    {


        private ILog logger;

        private bool isConfigured;

        public LogService()
        {
            // isConfigured is never set, so every new instance reconfigures log4net.
            if (!isConfigured)
            {
                logger = LogManager.GetLogger(typeof(LogService));
                XmlConfigurator.Configure();
            }
        }

        public ILog Logger {
            get
            {
                return logger;
            }
        }
    }
}
