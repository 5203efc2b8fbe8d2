/*
 * Wires the agent to notification events at startup. SetupAgent first subscribes to read events
 * and starts the event proxy, then installs a handler picked by the OS flags. On Windows 10, new
 * notifications are handed to ActionCenterPusher as toasts, and its DoAction event routes
 * activations back to PerformAction. On Windows 7 or 8, the notification center executable is
 * launched instead. PerformAction finds the notification by id, runs its action string through
 * DoAction and then reports it through TakeAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANLAREL.Common.Agent.Modules;
using System.Threading;
using System.Diagnostics;
using LANLAREL.Common.Agent.Proxy;
using static LANLAREL.Common.Agent.Proxy.NotificationEventProxy;
using LANLAREL.NotificationAgent.Toast;
using static LANLAREL.Common.Agent.Proxy.NotificationEventProxy.Events;
using log4net;
using Torritix.Foundation.Plugins.Notification;
using LANLAREL.Common;
using System.ComponentModel;
using System.IO;
using Torritix.Client.Framework;

namespace LANLAREL.Common.Agent
{
    internal class NotificationAgentInitializer
    {
        static ILog logger = ObjectService.Logger;

        public static void SetupAgent()
        {
            StartReceiveNotification();
            if (ObjectService.SystemInfoProxy.OsWin10)
            {
                InstallNotificationPusherOnWin10();
            }
            if (ObjectService.SystemInfoProxy.OsWin7OrWin8)
            {
                InstallNotificationPopupOnWin8();
            }

        }
        private static void StartReceiveNotification()
        {
            // The read event is only logged; nothing else reacts to it here.
            ObjectService.EventBus.Subscribe<NewNotificationReadEvent>(ObjectService.GlobalSender, _ =>
            {
                logger.Info("Trigger read new notification.");
                //do nothing
            });

            ObjectService.NotificationEventProxy.StartAsync();

        }

        private static void InstallNotificationPusherOnWin10()
        {

            NotificationActivator.Initialize();

            // Only notifications in the freshly fetched list whose id is among the event's ids are
            // toasted; ids missing from the list are dropped silently.
            ObjectService.EventBus.Subscribe<NewNotificationReceivedEvent>(
                ObjectService.GlobalSender, (NewNotificationReceivedEvent arg) =>
                {
                    logger.Debug("NewNotificationReceivedEvent on win 10.");
                    if (arg == null || arg.Ids == null || arg.Ids.Length == 0)
                    {
                        return;
                    }
                    var newIds = arg.Ids;
                    var list = ObjectService.NotificationProxy.GetNotificationList() ?? new List<NotificationItem>();
                    // Where is deferred, so Count() and the later ToList() on the pool thread each
                    // filter the same fetched list.
                    var newNotifications = list.Where(n => newIds.Contains(n.Id));
                    if (newNotifications.Count() == 0)
                    {
                        return;
                    }
                    // Toasts go out on a pool thread, so the event handler returns without waiting
                    // for them.
                    ThreadPool.QueueUserWorkItem((_) =>
                    {
                        newNotifications.ToList().ForEach((NotificationItem n) =>
                        {
                            ObjectService.ActionCenterPusher.ToastNotification(n);
                        });
                    });
                });

            // Toast activations arrive here with the notification id and are handled by
            // PerformAction.
            ObjectService.ActionCenterPusher.DoAction += (string id) =>
            {
                PerformAction(id);
            };
        }

        private static void InstallNotificationPopupOnWin8()
        {
            ObjectService.EventBus.Subscribe<NewNotificationReceivedEvent>(
                ObjectService.GlobalSender, 
                (NewNotificationReceivedEvent a) =>
                {
                    logger.Info("Trigger alert new notification.");
                    if (a == null || a.Ids == null || a.Ids.Length == 0)
                    {
                        return;
                    }
                    var newIds = a.Ids;
                    var list = ObjectService.NotificationProxy.GetNotificationList() ?? new List<NotificationItem>();
                    var newNotifications = list.Where(n => newIds.Contains(n.Id)).ToList();
                    if (newNotifications.Count == 0)
                    {
                        return;
                    }

                    // One launch covers the whole batch: the loop stops at the first item with
                    // ShowToast, and nothing launches if no item has it.
                    var needNotification = false;
                    foreach(var item in newNotifications)
                    {
                        if (item.ShowToast)
                        {
                            needNotification = true;
                            break;
                        }
                    }

                    if (needNotification)
                    {
                        ThreadPool.QueueUserWorkItem((__) =>
                        {
                            Tryblock.Run(() =>
                            {
                                // The executable is resolved against the application base
                                // directory, and the FromCIToast switch marks where the launch
                                // came from.
                                var exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LANLAREL.NotificationCenter.exe");
                                Util.RunCommand(exePath, Common.NotificationCenterLaunchArgs.FromCIToast);
                            }, 
                            null, exception => {
                                logger.Info(exception);
                            });
                        });
                    }

                });
        }

        /// <summary>
        /// Splits an action string into an executable path and its arguments and starts it,
        /// returning false on failure. For example, "C:\Tools\a.exe" /open gives the quoted path
        /// and the argument /open, and C:\a.exe /x splits after .exe into C:\a.exe and /x. Strings
        /// without .exe, or with nothing after the path, are started whole after expanding
        /// environment variables.
        /// </summary>
        private static bool DoAction(string actionUrl)
        {
            var isSuccess = true;

            // Empty or blank input counts as success and starts nothing.
            if (string.IsNullOrWhiteSpace(actionUrl))
            {
                return isSuccess;
            }

            var strTrim = actionUrl.Trim();

            string strFileName = null;
            string strArguments = null;

            try
            {
                // The search is case-sensitive, so .EXE is not found and the whole string is
                // started. A match at position 0 is also ignored by the check below.
                var indexOfExe = strTrim.IndexOf(".exe");
                var indexOfArguments = -1;

                if (indexOfExe > 0)
                {
                    if (strTrim.StartsWith("\""))
                    {
                        // For a quoted path, arguments begin after the closing quote. With no
                        // closing quote, IndexOf gives -1, the sum is 0, and the string is started
                        // whole.
                        indexOfArguments = strTrim.IndexOf("\"", 1) + 1;
                    }
                    else
                    {
                        indexOfArguments = indexOfExe + 4;
                    }

                    if (indexOfArguments > 0)
                    {
                        strFileName = strTrim.Substring(0, indexOfArguments);

                        if (strTrim.Length > indexOfArguments)
                        {
                            strArguments = strTrim.Substring(indexOfArguments);
                            strArguments = strArguments.Trim();
                        }
                    }
                }


                // Both parts are needed for the split launch, and environment variables such as
                // %ProgramFiles% are expanded in each.
                if (strFileName != null && strArguments != null)
                {
                    var procStartInfo = new ProcessStartInfo()
                    {
                        FileName = Environment.ExpandEnvironmentVariables(strFileName),
                        Arguments = Environment.ExpandEnvironmentVariables(strArguments)
                    };
                    using (var process = new Process()
                    {
                        StartInfo = procStartInfo
                    })
                    {
                        // Disposing the Process object only frees its handle; the started program
                        // keeps running.
                        process.Start();
                    }
                }
                else
                {
                    strTrim = Environment.ExpandEnvironmentVariables(strTrim);
                    Process.Start(strTrim)?.Dispose();
                }
            }
            catch (Win32Exception ex)
            {
                // Native error 1223 is not counted as a failure; any other Win32 error or
                // exception makes the result false.
                if (ex.NativeErrorCode != 1223)
                {
                    isSuccess = false;
                }
            }
            catch (Exception)
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        public static void PerformAction(string id)
        {
            try
            {
                var notifyList = ObjectService.NotificationProxy.GetNotificationList();
                // Ids match ignoring case. If GetNotificationList returns null, FirstOrDefault
                // throws and the catch below logs it.
                var notification = notifyList.FirstOrDefault(n => string.Compare(n.Id, id, true) == 0);
                if (notification == null)
                {
                    logger.InfoFormat("The notification {0} to be activated could not be found", id);
                    return;
                }

                DoAction(notification.Action1Uri);

                // TakeAction runs after the launch attempt, whatever DoAction returned.
                ObjectService.NotificationProxy.TakeAction(notification.Id);

            }
            catch (Exception ex)
            {
                logger.Error(ex.ToString());
            }
        }
    }
}
