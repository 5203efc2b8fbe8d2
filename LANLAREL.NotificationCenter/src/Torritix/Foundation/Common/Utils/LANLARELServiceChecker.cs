/*
 * Makes sure the Windows service named by ServiceName is running before the notification UI
 * carries on. If its status reads as Stopped, the user is asked whether to start it. On Yes, an
 * elevated 'net start' runs, and on exit code 0 a task retries a notification subscription up to
 * ten times to confirm the service answers. Declining, a failed start or ten failed attempts end
 * the process with Environment.Exit(0).
 */
using Torritix.Client.Framework;
using log4net;
using NotificationCenter.ServiceProxy.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using LANLAREL.NotificationCenter.Win8.TorritixFoundation.Notification.Repository;
using System.Windows.Threading;
using System.ServiceProcess;

namespace Torritix.Foundation.Common.Utils
{
    public class LANLARELServiceChecker
    {
        private static ILog logger
        {
            get
            {
                return ObjectService.LogService.Logger;
            }
        }

        private const string ServiceName = "Torritix Foundation Services";

        public static void CheckLANLARELService()
        {
            if (!IsServiceStart())
            {
                logger.Info("LANLAREL service is not running");
                TryStartService();
            }
        }

        private static bool IsServiceStart()
        {
            
            ServiceController psc = new ServiceController(ServiceName);
            bool bStartStatus = false;
            Tryblock.Run(() =>
                {
                    // Any status but Stopped counts as running, e.g. StartPending or Paused.
                    if (!psc.Status.Equals(ServiceControllerStatus.Stopped))
                    {
                        bStartStatus = true;
                    }
                });
            psc.Dispose();
            return bStartStatus;
        }

        private static void TryStartService()
        {
            bool success = false;
            Tryblock.Run(() =>
                {
                    MessageBoxResult result = MessageBox.Show("Torritix Foundation Services (dfsvc) service is not running. Would you like to try and start it?", "Notification Center", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        logger.Info("Try to start service.");
                        bool bStartSucceed = StartService();
                        if (bStartSucceed)
                        {
                            logger.Info("Start dfssvc success.");
                            success = true;
                        }
                        else
                        {
                            logger.Info("Start dfssvc failed");
                        }
                    }
                    else
                    {
                        logger.Info("User give up to start dfssvc.");
                    }

                }, null,
                ex =>
                {
                    logger.Info("Try start dfssvc failed: " + ex.Message);
                });
            // Only a Yes answer followed by a confirmed start returns here; every other path,
            // including an exception passed to the handler above, falls through to the exit.
            if (success)
            {
                return;
            }

            logger.Info("Shutting down Notification Center UI.");
            Environment.Exit(0);
        }

        private static bool StartService()
        {
            System.Diagnostics.Process syscmdProcess = new System.Diagnostics.Process();
            syscmdProcess.StartInfo.FileName = "cmd";
            // The service name contains spaces, so it is quoted for net start.
            syscmdProcess.StartInfo.Arguments = "/c net start \"" + ServiceName + "\"";
            syscmdProcess.StartInfo.UseShellExecute = true;
            syscmdProcess.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            // The runas verb needs UseShellExecute set to true and raises an elevation prompt;
            // with shell execution the window style, not CreateNoWindow, hides the console.
            syscmdProcess.StartInfo.Verb = "runas";
            syscmdProcess.Start();
      
            // Blocks the caller until net start finishes; a non-zero exit code shows a message and
            // returns false.
            syscmdProcess.WaitForExit();

            if (syscmdProcess.ExitCode == 0)
            {
                syscmdProcess.Dispose();
                // Exit code 0 alone is not enough: success also needs a notification subscription
                // through the monitor task.
                return DetectServiceStatus();
            }
            else
            {
                logger.Info("Failed to start the Torritix Foundation Services (dfssvc). Exit Code: " + syscmdProcess.ExitCode);
                syscmdProcess.Dispose();
                MessageBox.Show("Failed to start the Torritix Foundation Services (dfssvc).");
                return false;
            }
          
        }

        //if NotificationCenter lost connection with dfssvc after start service, try to subscribe 10 times.
        private static Task<bool> CreateServiceMonitorTask()
        {
            return Task.Factory.StartNew(() =>
            {
                logger.Info("Create service monitor task.");

                int interval = 5000;    //5s
                const int retryTimes = 10;
                int tryCounter = 0;
                bool success = false;
                // Success ends the loop early. Each failure sleeps 5000 ms inside the error
                // handler, the tenth included, so ten failures take at least 10 × 5 s = 50 s
                // before false is returned.
                while (tryCounter < retryTimes && !success)
                {
                    Action  subscribeAction =() =>
                    {
                        // A fresh agent for each attempt, and Subscribe rather than
                        // SubscribeWithNoException, so a failed connect throws into Tryblock's
                        // error handler instead of being swallowed.
                        NotificationClientAgent notificationClient = new NotificationClientAgent();
                        notificationClient.Subscribe();
                        // The closure logs the counter before it is incremented, so attempts are
                        // numbered 0 to 9.
                        logger.Info("Subscribe success. try counter: " + tryCounter);
                        success = true;
                    };

                    Tryblock.Run(subscribeAction,null,
                        ex =>
                        {
                            logger.Info("Subscribe failed. try counter:" + tryCounter);
                            Thread.Sleep(interval);
                        });
                    tryCounter++;
                }
                
                return success;
            });
        }

        private static bool DetectServiceStatus()
        {
            Task<bool> task = CreateServiceMonitorTask();
            // Result blocks the caller until the retry task finishes, which takes 50 seconds or
            // more when all ten attempts fail.
            return task.Result;
        }
    }
}
