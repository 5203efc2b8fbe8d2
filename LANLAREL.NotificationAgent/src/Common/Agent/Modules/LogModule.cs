/*
 * Returns a log4net logger named after LogModule and reapplies the XML configuration on every
 * call.
 */
namespace LANLAREL.Common.Agent.Modules
{
    using log4net;
    using log4net.Config;

    public class LogModule
    {
        public static ILog GetLogger()
        {
            ILog logger = LogManager.GetLogger(typeof(LogModule));

            XmlConfigurator.Configure();
            return logger;
        }
    }
}
