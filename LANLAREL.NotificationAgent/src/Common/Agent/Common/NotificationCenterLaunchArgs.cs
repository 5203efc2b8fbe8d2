/*
 * Holds the command-line switches that mark where a notification center launch came from, and
 * matches them against arguments ignoring case.
 */
namespace LANLAREL.Common.Agent.Common
{
    public class NotificationCenterLaunchArgs
    {
        public static readonly string FromShortcut= "/FromShortcut";
        public static readonly string FromCIMenu = "/FromCIMenu";
        public static readonly string FromCITray = "/FromCITray";
        public static readonly string FromCIToast = "/FromCIToast";

        public static bool Match(string a, string b)
        {
            return string.Compare(a,b,true) == 0;
        }

    }
}
