/*
 * Runs the WPF application's startup and single-instance routing. On some OS and branding
 * combinations it refuses to run standalone and exits. Otherwise the first process registers a
 * GUID-keyed SingleInstance and listens; later launches forward their first argument to it and
 * shut down. The first process shows a main window sized from the screen height, and the arguments
 * it receives either exit the app or navigate the UI. On OS version 6.2 or later within major
 * version 6, auto-rotation is turned off while the window is shown and turned back on when the app
 * is deactivated.
 */
using LANLAREL.NotificationCenter.Win8.Common;
using LANLAREL.NotificationCenter.Win8.Source;
using LANLAREL.SDK;
using LANLAREL.UI;
using log4net;
using System;
using System.Windows;
using Torritix.Client.Framework;
using Torritix.Foundation.Common.Utils;
using Torritix.Tribbles.Common;
using Torritix.Tribbles.Common.Logging;
using Torritix.Tribbles.Plugins.SelfUpdate.Updater.Utils;
using NotificationCenter.ServiceProxy.Interfaces;

namespace LANLAREL.NotificationCenter.Win8
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Every process uses this same GUID, so only the first process launched is the first
        /// instance.
        /// </summary>
        private static readonly SingleInstance SingleInstance = new SingleInstance(new Guid("FD604F50-CFEA-4F84-ADBF-95C09A755FAB"));
        private const double displayScale = 0.7;

        private const double heightWidthRate = 0.63;

        private const double minHeight = 850;

        private NativeMethods.ROTATE_STATE _rotateState = NativeMethods.ROTATE_STATE.AR_DISABLED;

        private static double widthOffset = 0;

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // The Major == 6 test limits this to 6.2 and 6.3, so major version 10 never takes this
            // branch.
            if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2)
            {
                NativeMethods.GetAutoRotationState(ref _rotateState);
            }
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            // Turns auto-rotation back on, which InitialMainWindow turned off.
            if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2)
            {
                Tryblock.Run(
                    () =>
                    {
                        NativeMethods.SetAutoRotation(true);
                    });
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Set before anything else so that every later Tryblock.Run in this class logs through
            // the application logger.
            Tryblock.DefaultLog = new NotificationCenterLogger(ObjectService.LogService.Logger);
            // Exits before the service check and before the single-instance registration, so such
            // a launch neither forwards arguments nor blocks a later instance.
            if (((OSHelper.IsWin7 || OSHelper.IsWin81) &&
                 BrandingQuery.GetBranding() == "Cyberel")
                || OSHelper.IsWin10)
            {
                MessageBox.Show("This file can not be executed separately");
                Current.Shutdown();
                return;
            }

            LANLARELServiceChecker.CheckLANLARELService();

            // Single instance check
            string arg = string.Empty;
            // Only the first command-line argument is used, trimmed. Any further arguments are
            // ignored.
            if (e.Args.Length > 0)
            {
                arg = e.Args[0].Trim();
            }
            if (SingleInstance.IsFirstInstance)
            {
                // The handler is attached before listening starts, so the first forwarded argument
                // already has a receiver.
                SingleInstance.ArgumentsReceived +=
                    SingleInstance_ArgumentsReceived;
                SingleInstance.ListenForArgumentsFromSuccessiveInstances();
            }
            else
            {
                // A second launch with no argument forwards nothing and just exits.
                if (!string.IsNullOrEmpty(arg))
                {
                    SingleInstance.PassArgumentsToFirstInstance(arg);
                }
                App.Current.Shutdown();
                return;
            }

            // Only the first instance reaches this point.
            base.OnStartup(e);

            InitialMainWindow();
            // Navigation runs after the window has been shown.
            if (!string.IsNullOrEmpty(arg))
            {
                NavigationByArgs(arg);
            }
        }

        private void InitialMainWindow()
        {
            // Default height is 850 on a landscape screen, whatever the screen's real size.
            double newHeight = minHeight;
            if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2)
            {
                if (SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight)
                {
                    RotateUtil.RotateToLandscape();
                    // 旋转之后，screenWidth的值不会自动改变，此处手动旋转
                    newHeight = SystemParameters.PrimaryScreenWidth;
                }
                // Disabled whether or not a rotation happened.
                NativeMethods.SetAutoRotation(false);
            }
            double configWidthOffset = 0;
            // The offset is used only if it parses and is positive. Otherwise widthOffset keeps
            // its current value, 0 by default.
            if (double.TryParse(Configuration.WindowWidthOffset, out configWidthOffset) &&
                configWidthOffset > 0)
            {
                widthOffset = configWidthOffset;
            }
            // Example: on a landscape screen, Height = 850 × 0.7 = 595 and Width = 595 × 0.63 =
            // 374.85 plus the offset. On a 1080×1920 portrait screen, Height = 1080 × 0.7 = 756
            // and Width = 476.28 plus the offset.
            var window = new MainWindow
            {
                Height = newHeight * displayScale,
                Width = newHeight * displayScale * heightWidthRate + widthOffset
            };
            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }

        private static void SingleInstance_ArgumentsReceived(object sender, SingleInstance.GenericEventArgs<string> e)
        {
            Tryblock.Run(
                () =>
                {
                    var navigationArgs = e.Data;
                    if (string.IsNullOrEmpty(navigationArgs))
                    {
                        return;
                    }

                    // Compared ignoring case.
                    if (string.Compare(navigationArgs, LaunchArgs.ARGUMENT_EXIT, true) == 0)
                    {
                        // Shutdown is queued asynchronously on the application dispatcher instead
                        // of being called from the handler.
                        Current.Dispatcher.BeginInvoke(
                            new Action(
                                () =>
                                {
                                    Current.Shutdown();
                                }
                                )
                            );
                        return;
                    }
                    NavigationByArgs(navigationArgs);
                });
        }

        private static void NavigationByArgs(string arg)
        {
            ObjectService.LogService.Logger.InfoFormat("Navigation args: {0}", arg);
            // Every argument is logged, including ones that validation rejects.
            if (ValidateArgs(arg))
            {
                UINavigationHandler.ToMainUI(arg);
            }
        }

        private static bool ValidateArgs(string arg)
        {
            // Ignoring case, the argument must equal one of these four constants exactly. Anything
            // else, including the exit argument, is rejected.
            if (string.Compare(arg, LaunchArgs.ARGUMENT_NAV_FROM_CITOAST, true) == 0
                || string.Compare(arg, LaunchArgs.ARGUMENT_NAV_FROM_SHORTCUT, true) == 0
                || string.Compare(arg, LaunchArgs.ARGUMENT_NAV_FROM_CITRAY, true) == 0
                || string.Compare(arg, LaunchArgs.ARGUMENT_NAV_FROM_CIMENU, true) == 0)
            {
                return true;
            }
            return false;
        }
    }
}
