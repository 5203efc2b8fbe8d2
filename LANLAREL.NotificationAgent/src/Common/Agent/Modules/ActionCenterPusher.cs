/*
 * Shows toast notifications in the Windows action center and raises DoAction when the user
 * activates one. ToastNotification fills the image-and-text template with title, description and
 * icon. It stores the notification id in the toast's launch attribute and attaches activation,
 * dismissal and failure handlers. The instance ToastActivated handler reads that id back and
 * passes it to the static ToastActivated. The static method drops ids it has already seen and
 * raises DoAction on the single Default instance from a thread-pool thread.
 */
namespace LANLAREL.Common.Agent.Modules
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading;
    using Torritix.Foundation.Plugins.Notification;
    using LANLAREL.Common.Agent.Common;
    using log4net;
    using Windows.Data.Xml.Dom;
    using Windows.UI.Notifications;

    /// <summary>
    /// Receives the notification id taken from the toast's launch attribute.
    /// </summary>
    public delegate void DoActionDelegate(string id);

    internal class ActionCenterPusher
    {
        /// <summary>
        /// Default instance to use.
        /// </summary>
        public static readonly ActionCenterPusher Default = new ActionCenterPusher();
        private static ILog logger = ObjectService.Logger;
        /// <summary>
        /// Static and never cleared, so each id can trigger DoAction at most once for the life of
        /// the process.
        /// </summary>
        private static HashSet<string> completedIds = new HashSet<string>();
        private string appId = string.Empty;

        /// <summary>
        /// The private constructor leaves Default as the only instance, so the static
        /// ToastActivated reaches every DoAction subscriber through it.
        /// </summary>
        private ActionCenterPusher()
        {
        }

        /// <summary>
        /// Event raised to take actions on notifications identified by Id.
        /// </summary>
        public event DoActionDelegate DoAction;

        /// <summary>
        /// Gets the AppUserModelID registered under current user.
        /// </summary>
        public string AppId
        {
            get
            {
                // Resolved on first read and cached; the branding check picks one of two fixed
                // notifier names.
                if (string.IsNullOrEmpty(appId))
                {
                    appId = ObjectService.SystemInfoProxy.IsCyberel ? "Cyberel Notifications" : "Torritix Notifications";
                }

                return appId;
            }
        }

        /// <summary>
        /// Shows a toast notification in ActionCenter.
        /// </summary>
        /// <param name="notif">NotificationItem object containing Title, Description, IconPath, Id, Expiration info.</param>
        public void ToastNotification(NotificationItem notif)
        {
            try
            {
                logger.InfoFormat("Sending toast: Id = {0}", notif.Id);
                // The ToastImageAndText04 template supplies the text elements used at indices 0
                // and 1 and the image element used at index 0.
                Windows.Data.Xml.Dom.XmlDocument toastXml = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText04);

                XmlNodeList toastTextElement = toastXml.GetElementsByTagName("text");
                toastTextElement[0].AppendChild(toastXml.CreateTextNode(notif.Title));
                toastTextElement[1].AppendChild(toastXml.CreateTextNode(notif.Description));

                string iconPath = notif.IconPath;

                // If there is not any image for notification, this code uses Resources/toastImage.png as default.
                if (string.IsNullOrWhiteSpace(iconPath))
                {
                    // The default icon is looked up next to the executing assembly, so the
                    // Resources folder must ship beside it.
                    iconPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "toastImage.png");
                }

                iconPath = iconPath.Trim();

                XmlNodeList toastImageElement = toastXml.GetElementsByTagName("image");
                toastImageElement[0].Attributes.GetNamedItem("src").NodeValue = iconPath;
                ToastNotification toast = new ToastNotification(toastXml);

                var toastNode = toast.Content;
                XmlNodeList toastElement = toastXml.GetElementsByTagName("toast");
                // The id stored here is what the activation handler finds with the //toast/@launch
                // path; an empty id makes activation a no-op.
                XmlAttribute launchAttribute = toastNode.CreateAttribute("launch");
                launchAttribute.Value = notif.Id;
                toastElement[0].Attributes.SetNamedItem(launchAttribute);

                toast.Activated += this.ToastActivated;
                toast.Dismissed += this.ToastDismissed;
                toast.Failed += this.ToastFailed;

                // EndDate is taken as local time whatever Kind it carries, so a UTC value would be
                // shifted by the local offset.
                toast.ExpirationTime = DateTime.SpecifyKind(notif.EndDate, DateTimeKind.Local);
                logger.DebugFormat("Toast:{0} will expired at {1}.", notif.Id, toast.ExpirationTime);

                ToastNotifier toastNotifier = ToastNotificationManager.CreateToastNotifier(AppId);
                // When ShowToast is false the toast is still built and wired up but never shown.
                if (notif.ShowToast)
                {
                    toastNotifier.Show(toast);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the toast is logged and swallowed, so
                // callers are not told of it.
                logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Handler when toast notification activated.
        /// </summary>
        /// <param name="sender">source object</param>
        /// <param name="e">event args</param>
        private void ToastActivated(ToastNotification sender, object e)
        {
            var xmlnode = sender.Content.SelectSingleNode("//toast/@launch");
            // A missing attribute or a null value both become an empty id.
            var id = xmlnode != null && xmlnode.NodeValue != null ? xmlnode.NodeValue.ToString() : string.Empty;

            if (string.IsNullOrEmpty(id))
            {
                logger.InfoFormat("Notification activated from toast, but Id is empty, just ignore it.");
                return;
            }

            ToastActivated(id);
        }

        /// <summary>
        /// Handler when toast notification dismissed.
        /// </summary>
        /// <param name="sender">source object</param>
        /// <param name="e">event args</param>
        private void ToastDismissed(ToastNotification sender, ToastDismissedEventArgs e)
        {
            string reason = string.Empty;
            // Any reason not listed leaves the text empty, so an empty line is logged.
            switch (e.Reason)
            {
                case ToastDismissalReason.ApplicationHidden:
                    reason = "The app hid the toast using ToastNotifier.Hide";
                    break;

                case ToastDismissalReason.UserCanceled:
                    reason = "The user dismissed the toast";
                    break;

                case ToastDismissalReason.TimedOut:
                    reason = "The toast has timed out";
                    break;
            }

            logger.Info(reason);
        }

        /// <summary>
        /// Handler when toast notification failed.
        /// </summary>
        /// <param name="sender">source object</param>
        /// <param name="e">event args</param>
        private void ToastFailed(ToastNotification sender, ToastFailedEventArgs e)
        {
            logger.ErrorFormat("Send toast fail: {0}", e.ErrorCode);
        }

        /// <summary>
        /// Handler for toast activated.
        /// </summary>
        /// <param name="args">notification Id</param>
        public static void ToastActivated(string args)
        {
            // Example: activating "a" twice runs DoAction once; the second call only logs.
            if (completedIds.Contains(args))
            {
                logger.InfoFormat("Ignore duplicated toast activation:{0}", args);
                return;
            }

            completedIds.Add(args);

            logger.InfoFormat("The user activated the toast:{0}", args);
            // DoAction runs on a pool thread, so this returns at once and handlers must not assume
            // the UI thread.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                if (Default.DoAction != null)
                {
                    Default.DoAction(args);
                }
            });
        }
    }
}
