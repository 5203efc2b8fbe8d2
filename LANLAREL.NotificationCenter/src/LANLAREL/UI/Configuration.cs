using System.Configuration;

namespace LANLAREL.UI
{
    /// <summary>
    /// Settings from the running program's App.config appSettings; a missing one reads as null.
    /// </summary>
    public static class Configuration
    {
        public static string MyAppId
        {
            get { return ConfigurationManager.AppSettings["MyAppId"]; }
        }

        public static string WindowWidthOffset
        {
            get { return ConfigurationManager.AppSettings["WindowWidthOffset"]; }
        }

        public static string ScrollSpeedRate
        {
            get { return ConfigurationManager.AppSettings["ScrollSpeedRate"]; }
        }

        public static string SlideUpDueTime
        {
            get { return ConfigurationManager.AppSettings["SlideUpDueTime"]; }
        }
    }
}
