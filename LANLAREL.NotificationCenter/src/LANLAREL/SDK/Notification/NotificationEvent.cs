/*
 * Client for the notification subscription service over a local named pipe. The channel is duplex:
 * this object is passed as the InstanceContext, so the service's callbacks land in
 * OnNotificationChanged, which forwards the change type and ids to FireNotificationEvent. Connect
 * and Disconnect create the channel on first use, and Dispose aborts it if one was made.
 */
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using Torritix.Client.Framework;
using Torritix.Client.Framework.Security.Client;
using Torritix.Foundation.Plugins.Notification;

namespace LANLAREL.SDK.Notification {
	public class NotificationEvent : INotificationSubscriptionAPI {
		#region Property & field

		private INotificationSubscriptionAPI client;
		private string baseUri = @"net.pipe://localhost/Torritix Foundation Services/Notification/INotificationSubscriptionAPI";

		/// <summary>
		/// Public delegate field; while it is null, incoming change callbacks are dropped.
		/// </summary>
		public DelegateNotificationEvent FireNotificationEvent;

		private INotificationSubscriptionAPI Proxy {
			get {
				if (client == null) {
					ClientAgentFactory<INotificationSubscriptionAPI> factory = new ClientAgentFactory<INotificationSubscriptionAPI>(baseUri, new InstanceContext(this));
					// If creating the channel throws, client stays null and the error reaches the
					// caller of Connect or Disconnect.
					Tryblock.Run(() => { client = factory.CreateChannel(); }, null, (ex) => {
						if (client != null) {
							client = null;
						}
						// Capture(ex).Throw() rethrows the original exception with its original
						// stack trace instead of wrapping it.
						ExceptionDispatchInfo.Capture(ex).Throw();
					});
				}
				return client;
			}
		}

		public CommunicationState State {
			// Reports Created until a channel exists, then the channel's own WCF state.
			get { return client == null ? CommunicationState.Created : ((ICommunicationObject)client).State; }
		}

		#endregion

		#region Constructor
		public NotificationEvent() { }

		#endregion

		#region Interface Implementation

		public void Dispose() {
			if (client != null)
				((ICommunicationObject)client).Abort();
		}

		public void OnNotificationChanged(NotificationChangeType type, List<string> ids) {
			if (FireNotificationEvent != null) {
				FireNotificationEvent(type, ids);
			}
		}

		public void OnShutdown() {
		}

		#endregion

		#region Method

		public void Connect(string appId) {
			Proxy.Connect(appId);
		}

		public void Disconnect(string appId) {
			Proxy.Disconnect(appId);
		}

		#endregion

		public delegate void DelegateNotificationEvent(NotificationChangeType type, List<string> ids);
	}
}
