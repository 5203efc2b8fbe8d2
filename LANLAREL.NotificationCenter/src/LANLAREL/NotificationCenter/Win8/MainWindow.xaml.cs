/*
 * A WPF notification-center window that lists notifications from NotificationRepository in the
 * lower-right corner of the work area. The user can run an item's action, postpone it, or delete
 * it with a click or a rightward touch swipe. Window_Loaded runs once. It positions the window,
 * builds the view model through InitNotificationCenter, and subscribes to repository change events
 * and show-window events on the event bus. RefreshUI rebuilds the bound list on the dispatcher
 * from GetNotificationList, which converts and sorts repository items. The delete handlers share
 * deleteNotificationId with the change-event subscriber. The touch handlers share the origin
 * point, scroll offset and gesture flags from TouchDown through TouchUp or TouchLeave.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Torritix.Client.Framework;
using LANLAREL.NotificationCenter.Win8.TorritixFoundation.Notification.Repository;
using LANLAREL.NotificationCenter.Win8.Source;
using Torritix.Foundation.Plugins.Notification;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;
using System.Runtime.InteropServices;
using LANLAREL.NotificationCenter.Win8.Controls;
using NotificationCenter.ServiceProxy.Interfaces;
using static NotificationCenter.ServiceProxy.Interfaces.UINavigationHandler;
namespace LANLAREL.NotificationCenter.Win8
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created in InitNotificationCenter and used as DataContext; RefreshUI replaces the
        /// contents of its NotificationList, and the action, remind and delete handlers remove
        /// single items from it.
        /// </summary>
        MainWindowViewModel mainViewModel;
        /// <summary>
        /// Divisor applied to vertical touch drags: with the default 4, dragging 100 pixels moves
        /// the scroll offset by 25.
        /// </summary>
        double scrollSpeedRate = 4;
        /// <summary>
        /// Guards Window_Loaded so positioning, view model creation and event subscriptions happen
        /// only on the first Loaded event.
        /// </summary>
        bool isLoaded = false;
        /// <summary>
        /// Id of the item this window last deleted; the change-event subscriber compares it against
        /// incoming event ids and clears it after every event.
        /// </summary>
        string deleteNotificationId = string.Empty;
        /// <summary>
        /// Touch position recorded on TouchDown in window coordinates; move and swipe-complete
        /// handlers measure dx and dy from it.
        /// </summary>
        Point originPoint = new Point(0, 0);
        /// <summary>
        /// List scroll offset captured on TouchDown, so each move scrolls relative to where the
        /// gesture began rather than accumulating.
        /// </summary>
        double originOffset = 0;
        bool isHorizontalAction = true;
        bool isTouchStarted = false;
        public MainWindow()
        {
            InitializeComponent();
            // Localized texts are stored in the window's resources under their keys so markup can
            // look them up by key.
            foreach (string key in new[] { Constant.VIEW_DETAILS_Key, Constant.HIDDEN_DETAILS_Key, Constant.NO_NOTIFICATION_Key })
            {
                Resources[key] = Constant.GetTextFromResource(key);
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
            {
                return;
            }
            isLoaded = true;
            var logger = ObjectService.LogService.Logger;
            logger.Debug("Window_Loaded called.");
            this.Visibility = Visibility.Visible;
            // Places the window at the bottom-right of the work area; the same placement is
            // repeated whenever a hidden window is shown again.
            this.Top = System.Windows.SystemParameters.WorkArea.Height - this.Height;
            this.Left = System.Windows.SystemParameters.WorkArea.Width - this.Width;
            ShowInTaskbar = true;
            InitNotificationCenter();
            NotificationClientAgent client = new NotificationClientAgent();
            // Registered with the client agent as sender, and in place before client.StartAsync is
            // called.
            ObjectService.EventBus.Subscribe<NotificationClientAgent.LocalNotificationStateChangedEvent>(
                client, (args) =>
                {
                    // Update events refresh only when the first id differs from
                    // deleteNotificationId, and Add or Remove events always refresh. A
                    // CancelDisplay event that fails the first test still refreshes through the
                    // third branch. In effect, only an Update whose first id matches the
                    // just-deleted item, or an Update with no ids, skips the refresh.
                    if ((args.ChangeType == NotificationChangeType.Update || args.ChangeType == NotificationChangeType.CancelDisplay)
                        && args.Ids.Length > 0 && args.Ids[0] != deleteNotificationId)
                    {
                        RefreshUI();
                    }
                    else if (args.ChangeType == NotificationChangeType.Add || args.ChangeType == NotificationChangeType.Remove)
                    {
                        RefreshUI();
                    }
                    else if (args.ChangeType == NotificationChangeType.CancelDisplay)
                    {
                        RefreshUI();
                    }
                    // Cleared after every event, so the comparison only applies to the first
                    // change event that follows a local delete.
                    deleteNotificationId = string.Empty;
                });
            logger.Debug("Start to subscribe service.");
            client.StartAsync();
            // A show-main-UI request resets the new-notification state and logs the launch data
            // before touching the window.
            ObjectService.EventBus.Subscribe<ToMainUIEvent>(ObjectService.GlobalSender, (i) =>
            {
                NotificationRepository.ResetsNewNotification();
                ObjectService.LogService.Logger.InfoFormat("ARGUMENT_NAV_TO_MAIN show mainui triggered.");
                LogEventForLaunch.SendLogEvent(i.AdditionalData);
                // Window properties may only be changed on the window's own thread, so the
                // visibility and state changes are queued to its dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.Visibility != Visibility.Visible)
                    {
                        this.Visibility = Visibility.Visible;
                        this.Top = System.Windows.SystemParameters.WorkArea.Height - this.Height;
                        this.Left = System.Windows.SystemParameters.WorkArea.Width - this.Width;
                        ShowInTaskbar = true;
                        Activate();
                    }
                    else
                    {
                        // When already visible, the window is passed through Minimized before
                        // Normal so a state change always occurs and the window is restored in
                        // front before Activate.
                        if (WindowState == System.Windows.WindowState.Normal)
                        {
                            WindowState = System.Windows.WindowState.Minimized;
                        }
                        WindowState = System.Windows.WindowState.Normal;
                        Activate();
                    }
                }));
            });
        }
        private void RefreshUI()
        {
            // Both the repository read and the list rebuild run on the dispatcher. Every refresh
            // creates new WrapNotification objects, so per-item view state such as the details
            // mode or the close-icon flag starts over.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {

                var resultData = GetNotificationList();
                mainViewModel.NotificationList.Clear();
                resultData.ForEach(p =>
                {
                    mainViewModel.NotificationList.Add(p);
                });
            }));
        }
        private void InitNotificationCenter()
        {
            // A configured rate that is non-numeric, zero or negative leaves the default of 4,
            // which also keeps the scroll division from dividing by zero.
            double tempRate = 0;
            if (double.TryParse(LANLAREL.UI.Configuration.ScrollSpeedRate, out tempRate))
            {
                if (tempRate > 0)
                {
                    scrollSpeedRate = tempRate;
                }
            }
            mainViewModel = new MainWindowViewModel();
            // RefreshUI only queues the list fill, so it runs after DataContext is assigned below.
            RefreshUI();
            this.DataContext = mainViewModel;
        }
        private List<WrapNotification> GetNotificationList()
        {
            List<WrapNotification> wrapList = new List<WrapNotification>();
            // Tryblock.Run takes the work, a null second argument and an error handler; on any
            // exception the error is logged and whatever was added so far is returned, possibly an
            // empty list.
            Tryblock.Run(() =>
            {

                var notifis = NotificationRepository.GetNotificationList();
                if (notifis != null)
                {
                    notifis.ForEach(p => { wrapList.Add(ConvertNotification(p)); });
                    wrapList.Sort(new NotificationCompare());
                }

            }, null, (ex) =>
                {
                    ObjectService.LogService.Logger.Error(ex.ToString());
                });
            return wrapList;
        }
        private WrapNotification ConvertNotification(NotificationItem source)
        {
            // Titles and descriptions lose carriage returns and line feeds at both ends, then
            // leading spaces: "\r\n  Title\n" becomes "Title", while trailing spaces stay. Blank
            // text becomes empty, and missing action text defaults to "OK".
            char[] lineBreaks ={ '\r', '\n' };
            return new WrapNotification()
            {
                Id = source.Id,
                Severity = GetNotificationSeverity(source.Severity),
                Title = (string.IsNullOrWhiteSpace(source.Title) ? string.Empty : source.Title.Trim(lineBreaks).TrimStart(' ')),
                Description = string.IsNullOrWhiteSpace(source.Description) ? string.Empty : source.Description.Trim(lineBreaks).TrimStart(' '),
                Actiontext = string.IsNullOrWhiteSpace(source.Action1Text) ? "OK" : source.Action1Text,
                ActionUrl = source.Action1Uri,
                Icon = source.IconPath,
                CreateDate = source.CreateDate
            };
        }
        /// <summary>
        /// Case-insensitive match of the text against the enum names: "critical" gives Critical,
        /// while null, blank or unrecognized text gives Optional.
        /// </summary>
        private NotificationSeverity GetNotificationSeverity(string strSeverity)
        {
            NotificationSeverity severity = NotificationSeverity.Optional;
            if (string.IsNullOrWhiteSpace(strSeverity))
            {
                return severity;
            }
            if (NotificationSeverity.Critical.ToString().ToUpper() == strSeverity.ToUpper())
            {
                severity = NotificationSeverity.Critical;
            }
            else if (NotificationSeverity.Recommended.ToString().ToUpper() == strSeverity.ToUpper())
            {
                severity = NotificationSeverity.Recommended;
            }
            else if (NotificationSeverity.Optional.ToString().ToUpper() == strSeverity.ToUpper())
            {
                severity = NotificationSeverity.Optional;
            }
            return severity;
        }
        #region Win Event
        /// <summary>
        /// Pressing the title area starts a window drag with the left button.
        /// </summary>
        private void brdTitle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        private void imBtnMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }
        private void imBtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
            e.Handled = true;
        }
        /// <summary>
        /// Hovering a view-detail text fades its foreground toward near black; leaving animates it
        /// back.
        /// </summary>
        private void tbViewDetail_MouseEnter(object sender, MouseEventArgs e)
        {
            this.DoEaseInAnimation(sender as TextBlock);
        }

        private void tbViewDetail_MouseLeave(object sender, MouseEventArgs e)
        {
            this.DoEaseoutAnimation(sender as TextBlock);
        }
        #endregion
        #region Notifi event
        /// <summary>
        /// Each list item's ContentPresenter carries the WrapNotification as its content; hovering
        /// sets the flag that shows the item's close and help icon.
        /// </summary>
        private void grdNotifyArea_MouseEnter(object sender, MouseEventArgs e)
        {
            WrapNotification notifi = null;
            ContentPresenter cp = sender as ContentPresenter;
            if (cp != null)
            {
                notifi = cp.Content as WrapNotification;
            }
            if (notifi != null)
            {
                notifi.IsShowCloseHelpIco = true;
            }
            e.Handled = true;
        }
        private void grdNotifyArea_MouseLeave(object sender, MouseEventArgs e)
        {
            WrapNotification notifi = null;
            ContentPresenter cp = sender as ContentPresenter;
            if (cp != null)
            {
                notifi = cp.Content as WrapNotification;
            }
            if (notifi != null)
            {
                notifi.IsShowCloseHelpIco = false;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Buttons inside the item template reach their notification through TemplatedParent, the
        /// item's ContentPresenter. Any other sender, or a presenter holding something else, yields
        /// null and the calling handlers do nothing.
        /// </summary>
        private WrapNotification GetCurrentNotification(object sender)
        {
            WrapNotification notifi = null;
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                ContentPresenter cp = element.TemplatedParent as ContentPresenter;
                if (cp != null)
                {
                    notifi = cp.Content as WrapNotification;
                }
            }
            return notifi;
        }
        /// <summary>
        /// Toggles the description between the two details modes; any other mode value is left as
        /// it is.
        /// </summary>
        private void btnViewHideDetail_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WrapNotification notifi = GetCurrentNotification(sender);
            if (notifi != null)
            {
                if (notifi.DescViewMode == DescDetailsViewMode.ViewDetailsTextKey)
                {
                    notifi.DescViewMode = DescDetailsViewMode.HiddenDetailsTextKey;
                }
                else if (notifi.DescViewMode == DescDetailsViewMode.HiddenDetailsTextKey)
                {
                    notifi.DescViewMode = DescDetailsViewMode.ViewDetailsTextKey;
                }
            }
        }
        /// <summary>
        /// The item is reported as taken and removed from the list only when DoAction returns true;
        /// a failed launch keeps it visible.
        /// </summary>
        private void tbAction_Click(object sender, RoutedEventArgs e)
        {
            WrapNotification notifi = GetCurrentNotification(sender);
            if (notifi != null)
            {
                if (DoAction(notifi.ActionUrl))
                {
                    Tryblock.Run(() =>
                    {
                        NotificationRepository.TakeAction(notifi.Id);
                    }, null, (ex) =>
                    {
                        ObjectService.LogService.Logger.Error(ex.ToString());
                    });
                    mainViewModel.NotificationList.Remove(notifi);
                }
            }
        }
        /// <summary>
        /// The item is removed from the list even if the repository call fails; the failure is only
        /// logged.
        /// </summary>
        private void tbRemindMe_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WrapNotification notifi = GetCurrentNotification(sender);
            if (notifi != null)
            {
                Tryblock.Run(() =>
                {
                    NotificationRepository.RemindLater(notifi.Id);
                }, null, (ex) =>
                {
                    ObjectService.LogService.Logger.Error(ex.ToString());
                });
                mainViewModel.NotificationList.Remove(notifi);
            }
        }
        /// <summary>
        /// The id is stored before the repository delete, so it is already set when the resulting
        /// change event is checked.
        /// </summary>
        private void imgCloseNotification_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WrapNotification notifi = GetCurrentNotification(sender);
            if (notifi != null)
            {
                Tryblock.Run(() =>
                {
                    deleteNotificationId = notifi.Id;
                    NotificationRepository.Deleted(notifi.Id);
                }, null, (ex) =>
                {
                    ObjectService.LogService.Logger.Error(ex.ToString());
                });
                mainViewModel.NotificationList.Remove(notifi);
            }
        }
        #endregion
        /// <summary>
        /// Overriding without calling the base implementation keeps the
        /// ManipulationBoundaryFeedback event from being raised when a touch manipulation hits a
        /// scroll limit.
        /// </summary>
        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
        }
        /// <summary>
        /// Returns true for a blank link without launching anything, and also when the launch
        /// succeeds. Any other failure shows a hint box and returns false, except a Win32Exception
        /// with native error code 1223, which returns true silently.
        /// </summary>
        private bool DoAction(string actionUrl)
        {
            bool isSuccess = true;
            if (string.IsNullOrWhiteSpace(actionUrl))
            {
                return isSuccess;
            }
            string commandLine = actionUrl.Trim();
            string appName = null;
            string arguments = null;
            Tryblock.Run(delegate
            {
                // Splits an executable path from its arguments. "notepad.exe a.txt" finds ".exe"
                // at 7, cuts at 11 and gives "notepad.exe" plus "a.txt". A quoted line cuts just
                // after the closing quote. Without a case-matching ".exe" after the first
                // character, without a closing quote, or without arguments, the whole line goes to
                // Process.Start unsplit.
                int position = commandLine.IndexOf(".exe");
                int argsPosition = -1;
                if (position > 0)
                {
                    if (commandLine.StartsWith("\""))
                    {
                        argsPosition = commandLine.IndexOf("\"", 1) + 1;
                    }
                    else
                    {
                        argsPosition = position + 4;
                    }
                    if (argsPosition > 0)
                    {
                        appName = commandLine.Substring(0, argsPosition);
                        if (commandLine.Length > argsPosition)
                        {
                            arguments = commandLine.Substring(argsPosition);
                            arguments = arguments.Trim();
                        }
                    }
                }
                if (appName != null && arguments != null)
                {
                    Process ps = new Process();
                    // Environment variables such as %ProgramFiles% are expanded in both the path
                    // and the arguments before starting.
                    ps.StartInfo.FileName = System.Environment.ExpandEnvironmentVariables(appName);
                    ps.StartInfo.Arguments = System.Environment.ExpandEnvironmentVariables(arguments);
                    ps.Start();
                    ps.Dispose();
                }
                else
                {
                    commandLine = System.Environment.ExpandEnvironmentVariables(commandLine);
                    Process.Start(commandLine)?.Dispose();
                }
            }, null, (ex) =>
            {
                if (ex is System.ComponentModel.Win32Exception)
                {
                    if (((System.ComponentModel.Win32Exception)ex).NativeErrorCode != 1223)
                    {
                        isSuccess = false;
                        MessageBox.Show("Invalid Action Link !", "Hint", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
                else
                {
                    isSuccess = false;
                    MessageBox.Show("Invalid Action Link !", "Hint", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            });
            return isSuccess;
        }
        private void DoEaseInAnimation(FrameworkElement targetControl)
        {
            ColorAnimation colorAnimation = new ColorAnimation();
            // Animates the text foreground to a near-black opaque color over 200 ms via a
            // standalone storyboard targeting the element directly.
            colorAnimation.To = Color.FromArgb(255, 10, 10, 10);
            colorAnimation.Duration = TimeSpan.FromMilliseconds(200);
            Storyboard.SetTarget(colorAnimation, targetControl);
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(TextBlock.Foreground).(Color)"));


            //贴出了当前的执行Storyboard
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(colorAnimation);
            storyboard.Begin();
        }
        private void DoEaseoutAnimation(FrameworkElement targetControl)
        {
            // With no From or To set, the animation runs from the current animated color back to
            // the foreground's base value, undoing the ease-in.
            ColorAnimation colorAnimation = new ColorAnimation();
            colorAnimation.Duration = TimeSpan.FromMilliseconds(200);
            Storyboard.SetTarget(colorAnimation, targetControl);
            Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(TextBlock.Foreground).(Color)"));

            //贴出了当前的执行Storyboard
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(colorAnimation);
            storyboard.Begin();
        }

        /// <summary>
        /// A swipe is evaluated on release only if the touch began on an item and is still treated
        /// as horizontal; the origin is then reset.
        /// </summary>
        private void grdSwipeItem_TouchUp(object sender, TouchEventArgs e)
        {
            if (isTouchStarted)
            {
                if (isHorizontalAction)
                {
                    DoSwipeComplete(sender, e.GetTouchPoint(this).Position);
                }
            }
            isTouchStarted = false;
            originPoint = new Point(0, 0);
            e.Handled = true;
        }
        /// <summary>
        /// Each new touch starts out as a possible horizontal swipe and records where it began and
        /// the current scroll position.
        /// </summary>
        private void grdSwipeItem_TouchDown(object sender, TouchEventArgs e)
        {
            isHorizontalAction = true;
            originPoint = e.GetTouchPoint(this).Position;
            originOffset = svListView.VerticalOffset;
            isTouchStarted = true;
        }
        /// <summary>
        /// Leaving the item mid-touch finishes the swipe at the exit point. Clearing
        /// isHorizontalAction makes any later moves scroll instead of dragging the item.
        /// </summary>
        private void grdSwipeItem_TouchLeave(object sender, TouchEventArgs e)
        {
            if (isTouchStarted)
            {
                DoSwipeComplete(sender, e.GetTouchPoint(this).Position);
            }
            isTouchStarted = false;
            isHorizontalAction = false;
        }

        /// <summary>
        /// A leftward drag or a mostly vertical one (|dy| more than twice |dx|) scrolls. For
        /// example, dx 10 and dy 25 scroll to originOffset minus 6.25. Otherwise the item follows
        /// the finger: dx 30 and dy 10 set its translation to 30.
        /// </summary>
        private void grdSwipeItem_PreviewMouseMove(object sender, TouchEventArgs e)
        {
            Point p = e.GetTouchPoint(this).Position;
            double dx = p.X - originPoint.X;
            double dy = p.Y - originPoint.Y;

            if (isHorizontalAction)
            {
                if (dx < 0 || Math.Abs(dy) > Math.Abs(dx) * 2)
                {
                    svListView.ScrollToVerticalOffset(originOffset - dy / scrollSpeedRate);
                }
                else
                {
                    FrameworkElement cpElement = sender as ContentPresenter;
                    double moveOffsetX = originPoint.X - p.X;
                    if (cpElement != null && cpElement.RenderTransform is TranslateTransform)
                    {
                        TranslateTransform fTransform = cpElement.RenderTransform as TranslateTransform;
                        if (fTransform != null)
                        {
                            // Equals dx, the rightward distance from the touch origin, applied
                            // only when the item's RenderTransform is a TranslateTransform.
                            fTransform.X = 0 - moveOffsetX;
                        }
                    }
                }
            }
            else
            {
                svListView.ScrollToVerticalOffset(originOffset - dy / scrollSpeedRate);
            }
        }
        /// <summary>
        /// Deletes the item once the finger ends more than half the item's width to the right of
        /// the origin. With width 300, ending at dx 160 deletes; ending at dx 120 snaps the item
        /// back to X = 0.
        /// </summary>
        private void DoSwipeComplete(object sender, Point p)
        {
            ContentPresenter cp = sender as ContentPresenter;
            if (cp == null)
            {
                return;
            }

            if (p.X - originPoint.X > cp.ActualWidth / 2)
            {
                WrapNotification notifi = cp.Content as WrapNotification;
                if (notifi != null)
                {
                    Tryblock.Run(() =>
                    {
                        // Set before the repository delete, as in the close-icon handler, so the
                        // following change event can be compared with it.
                        deleteNotificationId = notifi.Id;
                        NotificationRepository.Deleted(notifi.Id);
                    }, null, (ex) =>
                    {
                        ObjectService.LogService.Logger.Error(ex.ToString());
                    });
                    mainViewModel.NotificationList.Remove(notifi);
                }
            }
            else
            {
                if (cp.RenderTransform is TranslateTransform)
                {
                    TranslateTransform fTransform = cp.RenderTransform as TranslateTransform;
                    if (fTransform != null)
                    {
                        fTransform.X = 0;
                    }
                }
            }
        }
    }
}
