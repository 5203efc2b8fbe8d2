using System;
using System.Linq;
using System.Threading.Tasks;
using NotificationCenter.ServiceProxy.Interfaces;
using ServiceProxy = NotificationCenter.ServiceProxy.Interfaces.ObjectService;
using Torritix.Client.Framework;
using Torritix.Tribbles.Plugins.SelfUpdate.Updater;
using Torritix.Tribbles.Plugins.SelfUpdate.Updater.Utils;
using Torritix.Tribbles.Common.Logging;
using System.Management;

namespace LANLAREL.NotificationCenter.Win8.Source {
	/// <summary>
	/// Command-line switches that say where the notification center was launched from.
	/// </summary>
	public class LaunchArgs {        
		/// <summary>
		/// Launch NC from CI when receiving Toast.
		/// </summary>
		public const string ARGUMENT_NAV_FROM_CITOAST = "/FromCIToast";
		/// <summary>
		/// Launch NC from CI StartA menu shortcut.
		/// </summary>
		public const string ARGUMENT_NAV_FROM_SHORTCUT = "/FromShortcut";
		/// <summary>
		/// Launch NC from CI System Tray shortcut.
		/// </summary>
		public const string ARGUMENT_NAV_FROM_CITRAY = "/FromCITray";
		/// <summary>
		/// Launch NC from CI System MainUI button.
		/// </summary>
		public const string ARGUMENT_NAV_FROM_CIMENU = "/FromCIMenu";
		/// <summary>
		/// Launch NC Exit from Delivery Manager.
		/// </summary>
		public const string ARGUMENT_EXIT = "/exit";
		/// <summary>
		/// Launch NC from new Single Instance Api with Protocol.
		/// </summary>
		public const string ARGUMENT_NAV_TO_MAIN = "/mainui";
		/// <summary>
		/// Launch NC startup.
		/// </summary>
		public const string ARGUMENT_NAV_FIRST_STARTUP = "/FirstStartUp";
	}

	/// <summary>
	/// Telemetry item names, one for each launch source that is counted.
	/// </summary>
	public class EventNames {

		/// <summary>
		/// Launch NC from CI when receiving Toast. the content for item-name in SendLaunchEvent function.
		/// </summary>
		public const string ARGUMENT_Event_FROM_CITOAST = "Toast";
		/// <summary>
		/// Launch NC from CI StartA menu shortcut. the content for item-name in SendLaunchEvent function.
		/// </summary>
		public const string ARGUMENT_Event_FROM_SHORTCUT = "StartMenu";
		/// <summary>
		/// Launch NC from CI System Tray shortcut. the content for item-name in SendLaunchEvent function.
		/// </summary>
		public const string ARGUMENT_Event_FROM_CITRAY = "Systray-Doubleclick";
	}

	public class LogEventForLaunch {
		/// <summary>
		/// Blank input sends nothing. Otherwise the event is sent on a background task so the UI
		/// launch does not wait for the service.
		/// </summary>
		public static void SendLogEvent(string sourceData) {
			// send log event at the beginning of NC launch.
			if (!string.IsNullOrWhiteSpace(sourceData)) {
				Task.Factory.StartNew(() => {
					LogEventForLaunch.SendLogEventForLaunchUI(sourceData);
				});
			}
		}

		private static void SendLogEventForLaunchUI(string sourceData) {
			//user logging event as GUI of SystemMonitor to count total launch number
			string clickItemName = "Notification Center-Launch";

			// Only the tray, toast and shortcut sources map to a name. /FromCIMenu, /exit, /mainui
			// and /FirstStartUp map to an empty string and are dropped.
			string itemName = ConvertEventDataFromSource(sourceData);

			//discards empty source
			if (String.IsNullOrEmpty(itemName)) {
				return;
			}

			Torritix.Tribbles.Plugins.AppTelemetry.Contracts.Response res = null;
			// Every failure is logged and swallowed, so telemetry can never break the launch.
			Tryblock.Run(() => {
				res = ServiceProxy.LogEvent.LogClickEvent(clickItemName, itemName);

				if (res == null) {
					ServiceProxy.LogService.Logger.Info("Notification UI:Response of LogClickEvent is null.");
				} else if (!res.IsLoggingSuccessful) {
					String infos = "Notification UI:A LogClickEvent is sent when UI is launched. "
						+ "clickItemName = " + clickItemName + " userName = " + itemName + " failed."
						+ "Errormessage:";
					ServiceProxy.LogService.Logger.Info(infos + res.ErrorDetails);
				} else {
					String infos = "Notification UI:A LogClickEvent is sent when UI is launched. "
						+ "clickItemName = " + clickItemName + " userName = " + itemName + " successfully!";
					ServiceProxy.LogService.Logger.Info(infos);
				}
			},
			null,
			(ex) => {

				ServiceProxy.LogService.Logger.Error(ex.Message);

			});
		}

		/// <summary>
		/// The match is an exact, case-sensitive comparison with the LaunchArgs constants, so
		/// "/fromcitray" is not matched.
		/// </summary>
		private static string ConvertEventDataFromSource(string source) {
			switch (source) {
				case LaunchArgs.ARGUMENT_NAV_FROM_CITRAY:
					return EventNames.ARGUMENT_Event_FROM_CITRAY;
				case LaunchArgs.ARGUMENT_NAV_FROM_CITOAST:
					return EventNames.ARGUMENT_Event_FROM_CITOAST;
				case LaunchArgs.ARGUMENT_NAV_FROM_SHORTCUT:
					return EventNames.ARGUMENT_Event_FROM_SHORTCUT;
				default:
					return string.Empty;
			}
		}
	}
}
