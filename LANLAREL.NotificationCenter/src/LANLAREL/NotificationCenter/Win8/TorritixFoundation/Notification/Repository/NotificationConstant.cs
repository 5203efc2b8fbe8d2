/*
 * Holds the application id that Subscribe passes to the notification client's Connect.
 */
namespace LANLAREL.NotificationCenter.Win8.TorritixFoundation.Notification.Repository
{
    class NotificationConstant
    {
        public const string AppId = "YOUR_NOTIFICATION_APP_ID";
    }
}
