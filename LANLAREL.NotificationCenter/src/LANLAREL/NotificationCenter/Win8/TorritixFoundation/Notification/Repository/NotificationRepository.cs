/*
 * Static entry point to the notification store: one NotificationService is created on first use of
 * Proxy and shared by every method. GetNotificationList reads the items in Displayed state for
 * NotificationConstant.AppId, and the other methods move one item, by id, to a new action state or
 * reset the new-notification marker, letting NotificationException reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANLAREL.SDK.Notification;
using Torritix.Foundation.Plugins.Notification;
using Torritix.Client.Framework;
using NotificationCenter.ServiceProxy.Interfaces;
using ServiceProxy = NotificationCenter.ServiceProxy.Interfaces.ObjectService;
namespace LANLAREL.NotificationCenter.Win8.TorritixFoundation.Notification.Repository {
	public class NotificationRepository{

		private static NotificationService safeProxy;
		public static NotificationService Proxy {
			get {
				if (safeProxy == null) {
					safeProxy = new NotificationService();
				}
				return safeProxy;
			}
		}

		public static List<NotificationItem> GetNotificationList() {

			return ExecuteActionWithoutException(() => { 
				return Proxy.GetNotificationOnClient(NotificationActionState.Displayed, NotificationConstant.AppId).ToList();
			});
		}

		public static void TakeAction(string nid) {
			Proxy.SetActionState(nid, NotificationActionState.ActionTaken);
		}

		public static void RemindLater(string nid) {
			Proxy.SetActionState(nid, NotificationActionState.UserRemindLater);
		}

		public static void Deleted(string nid) {
			Proxy.SetActionState(nid, NotificationActionState.Deleted);
		}

		public static void ResetsNewNotification() {
			Proxy.ResetsNewNotification();
		}

		/// <summary>
		/// Runs action inside Tryblock.Run and logs any error with its message; if action throws,
		/// returnVal keeps default(T), which for a list is null.
		/// </summary>
		private static T ExecuteActionWithoutException<T>(Func<T> action) {
			T returnVal = default(T);
			Tryblock.Run(() => {
				returnVal = action.Invoke();
			},
			null,
			(ex) => {
				ServiceProxy.LogService.Logger.Error("Execute action without exception error:" + ex.Message);
			});
			return returnVal;
		}
	}
}
