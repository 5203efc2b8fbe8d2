/*
 * Synchronous client for the notification retrieve service on a local named pipe. Every public
 * call goes through ProxyRetrieve and turns a FaultException carrying FaultInformation into a
 * NotificationException with the fault's detail message; any other exception, such as a
 * communication error, reaches the caller unchanged. Abort and Dispose drop the channel so the
 * next call builds a fresh one, and the instance can keep serving calls after either.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using Torritix.Client.Framework.Security.Client;
using Torritix.Foundation.Plugins.Notification;
using Torritix.Tribbles.Common.Logging;

namespace LANLAREL.SDK.Notification {
	public class NotificationService : IDisposable {
		#region Private Members

		private INotificationRetrieveAPI safeProxyRetrieve;
		/// <summary>
		/// Endpoint address on the local machine's named-pipe transport; it has to match the
		/// address the service listens on.
		/// </summary>
		private string baseUri = @"net.pipe://localhost/Torritix Foundation Services/Notification/INotificationRetrieveAPI";

		/// <summary>
		/// Created lazily on first use and then reused for every later call until it faults.
		/// </summary>
		private INotificationRetrieveAPI ProxyRetrieve {
			get {
				// A faulted WCF channel cannot be used again, so one in that state is replaced
				// rather than returned.
				if (safeProxyRetrieve == null || ((ICommunicationObject)safeProxyRetrieve).State == CommunicationState.Faulted) {
					ClientAgentFactory<INotificationRetrieveAPI> factory = new ClientAgentFactory<INotificationRetrieveAPI>(baseUri);
					safeProxyRetrieve = factory.CreateChannel();
				}
				return safeProxyRetrieve;
			}
		}

		#endregion

		#region Public Methods

		public void Delete(string id) {
			try{
				ProxyRetrieve.Delete(id);
			}catch(FaultException<FaultInformation> ex) {
				// Only the fault's detail message is kept; the original exception is not attached
				// as the inner exception.
				throw new NotificationException(ex.Detail.Message);
			}
		}

		public void SetActionState(string id, NotificationActionState state) {
			try {
				ProxyRetrieve.SetActionState(id, state);
			} catch (FaultException<FaultInformation> ex) {
				throw new NotificationException(ex.Detail.Message);
			}
		}

		public NotificationActionState GetActionState(string id) {
			// Invalid is only a starting value: every path either overwrites it with the service's
			// answer or throws.
			NotificationActionState val = NotificationActionState.Invalid;
			try {
				val = ProxyRetrieve.GetActionState(id);
			} catch (FaultException<FaultInformation> ex) {
				throw new NotificationException(ex.Detail.Message);
			}
			return val;
		}

		public void Dispose() {
			// Dispose(true) only calls Abort, so disposing and aborting leave the object in the
			// same state.
			Dispose(true);
		}

		/// <summary>
		/// Aborts the channel and drops the reference.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			Abort();
		}

		public void Archive(string id) {
			try {
				ProxyRetrieve.Archive(id);
			} catch (FaultException<FaultInformation> ex) {
				throw new NotificationException(ex.Detail.Message);
			}
		}

		public void DeleteCache() {
			try {
				ProxyRetrieve.DeleteCache();
			} catch (FaultException<FaultInformation> ex) {
				throw new NotificationException(ex.Detail.Message);
			}
		}

		public List<NotificationItem> GetNotificationOnClient(NotificationActionState state, string appId) {
			// Null is returned only if the service itself returns null; faults throw instead.
			List<NotificationItem> retItems = null;
			try {
				retItems = ProxyRetrieve.GetNotificationOnClient(state, appId);
			} catch (FaultException<FaultInformation> ex) {
				throw new NotificationException(ex.Detail.Message);
			}
			return retItems;
		}

		public List<NotificationSettingItem> GetRemindMeLaterListItem() {
			List<NotificationSettingItem> retItems = null;
			try {
				retItems = ProxyRetrieve.GetRemindMeLaterListItem();
			} catch (FaultException<FaultInformation> ex) {
				throw new NotificationException(ex.Detail.Message);
			}
			return retItems;
		}

		public void ResetsNewNotification() {
			try {
				ProxyRetrieve.ResetsNewNotification();
			} catch (FaultException<FaultInformation> ex) {
				throw new NotificationException(ex.Detail.Message);
			}
		}
		/// <summary>
		/// Abort tears the channel down at once instead of closing it gracefully; the next call
		/// makes a new one.
		/// </summary>
		public void Abort() {
			if (safeProxyRetrieve != null)
				((ICommunicationObject)safeProxyRetrieve).Abort();
			safeProxyRetrieve = null;
		}

		#endregion
	}
}
