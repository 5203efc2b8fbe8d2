// Stand-in for the Torritix Foundation Services, the Windows service that both programs talk to:
// a console program hosting the notification, telemetry and system-info contracts over net.tcp on
// this machine, at the paths the programs name. Notifications come from a data file it watches.
// Settings (environment): STANDIN_PORT, STANDIN_NOTIFICATIONS (data file), STANDIN_WINDOWS_VERSION,
// STANDIN_LOB.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using Torritix.Client.Framework.Security.Client;
using Torritix.Foundation.Plugins.Notification;
using Torritix.Tribbles.Plugins.AppTelemetry.Capabilities;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using Torritix.Tribbles.Plugins.SystemInfo;

namespace Torritix.FoundationServices
{
    public static class Program
    {
        public static void Main()
        {
            var dataFile = Setting("STANDIN_NOTIFICATIONS", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "notifications.xml"));
            var service = new FoundationService(dataFile, Setting("STANDIN_WINDOWS_VERSION", "10.0.19045"), Setting("STANDIN_LOB", "Torritix"));
            var host = new ServiceHost(service);
            var binding = new NetTcpBinding(SecurityMode.None);
            host.AddServiceEndpoint(typeof(INotificationRetrieveAPI), binding, Address("Notification/INotificationRetrieveAPI"));
            host.AddServiceEndpoint(typeof(INotificationSubscriptionAPI), binding, Address("Notification/INotificationSubscriptionAPI"));
            host.AddServiceEndpoint(typeof(IAppTelemetryApi), binding, Address("Internal/AppTelemetry/IAppTelemetryApi"));
            host.AddServiceEndpoint(typeof(ISystemInfoApi), binding, ClientAgentFactory<ISystemInfoApi>.MapAddress(SystemInfoService.Address));
            host.Open();
            Console.WriteLine("Listening on {0}, notifications from {1}", Address(string.Empty), dataFile);
            service.WatchDataFile();
            Thread.Sleep(Timeout.Infinite);
        }

        private static Uri Address(string path)
        {
            return ClientAgentFactory<object>.MapAddress("net.pipe://localhost/Torritix Foundation Services/" + path);
        }

        private static string Setting(string name, string defaultValue)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class FoundationService : INotificationRetrieveAPI, INotificationSubscriptionAPI, IAppTelemetryApi, ISystemInfoApi
    {
        private static readonly XmlSerializer DataFileFormat = new XmlSerializer(typeof(List<NotificationItem>), new XmlRootAttribute("Notifications"));
        private readonly object locker = new object();
        private readonly string dataFile;
        private readonly string windowsVersion;
        private readonly string lob;
        private readonly List<NotificationItem> items = new List<NotificationItem>();
        private readonly Dictionary<string, NotificationActionState> states = new Dictionary<string, NotificationActionState>();
        private readonly List<KeyValuePair<string, INotificationEvent>> subscribers = new List<KeyValuePair<string, INotificationEvent>>();
        private HashSet<string> fileIds = new HashSet<string>();
        private DateTime fileStamp;
        private long fileLength;
        private int newCount;
        private Timer watcher;

        public FoundationService(string dataFile, string windowsVersion, string lob)
        {
            this.dataFile = dataFile;
            this.windowsVersion = windowsVersion;
            this.lob = lob;
            ReadDataFile();
        }

        public void WatchDataFile()
        {
            watcher = new Timer(_ => ReadDataFile(), null, 500, 500);
        }

        /// <summary>
        /// Loads the data file when it changed: a notification new to the file is added as Unacted
        /// and sent as Add, one taken out of it is removed and sent as Remove.
        /// </summary>
        private void ReadDataFile()
        {
            List<NotificationItem> loaded;
            List<string> added, removed;
            lock (locker)
            {
                var file = new FileInfo(dataFile);
                if (!file.Exists || (file.LastWriteTimeUtc == fileStamp && file.Length == fileLength))
                {
                    return;
                }
                try
                {
                    using (var reader = File.OpenRead(dataFile))
                    {
                        loaded = (List<NotificationItem>)DataFileFormat.Deserialize(reader);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Can't read {0} yet: {1}", dataFile, ex.Message);
                    return;
                }
                fileStamp = file.LastWriteTimeUtc;
                fileLength = file.Length;
                var ids = new HashSet<string>(loaded.Select(n => n.Id));
                added = loaded.Where(n => !fileIds.Contains(n.Id)).Select(n => n.Id).ToList();
                removed = fileIds.Where(id => !ids.Contains(id)).ToList();
                fileIds = ids;
                foreach (var item in loaded.Where(n => added.Contains(n.Id)))
                {
                    items.Add(item);
                    states[item.Id] = NotificationActionState.Unacted;
                }
                items.RemoveAll(n => removed.Contains(n.Id));
                removed.ForEach(id => states.Remove(id));
                newCount += added.Count;
            }
            Console.WriteLine("Data file read: {0} added, {1} removed", added.Count, removed.Count);
            Notify(NotificationChangeType.Add, added);
            Notify(NotificationChangeType.Remove, removed);
        }

        private void Notify(NotificationChangeType type, List<string> ids)
        {
            if (ids.Count == 0)
            {
                return;
            }
            List<KeyValuePair<string, INotificationEvent>> receivers;
            lock (locker)
            {
                receivers = subscribers.ToList();
            }
            foreach (var subscriber in receivers)
            {
                try
                {
                    subscriber.Value.OnNotificationChanged(type, ids);
                    Console.WriteLine("Callback {0} [{1}] sent to {2}", type, string.Join(",", ids), subscriber.Key);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Callback to {0} failed, dropped: {1}", subscriber.Key, ex.Message);
                    Drop(subscriber.Value);
                }
            }
        }

        private void Drop(INotificationEvent callback)
        {
            lock (locker)
            {
                subscribers.RemoveAll(s => s.Value == callback);
            }
        }

        private static FaultException<FaultInformation> NotFound(string id)
        {
            var message = "Notification " + id + " not found.";
            return new FaultException<FaultInformation>(new FaultInformation { Message = message }, message);
        }

        private NotificationItem Find(string id)
        {
            var item = items.FirstOrDefault(n => n.Id == id);
            if (item == null)
            {
                throw NotFound(id);
            }
            return item;
        }

        public void Connect(string appId)
        {
            var callback = OperationContext.Current.GetCallbackChannel<INotificationEvent>();
            var channel = (ICommunicationObject)callback;
            channel.Faulted += (s, e) => Drop(callback);
            channel.Closed += (s, e) => Drop(callback);
            lock (locker)
            {
                subscribers.Add(new KeyValuePair<string, INotificationEvent>(appId, callback));
            }
            Console.WriteLine("Connect {0}", appId);
        }

        public void Disconnect(string appId)
        {
            Drop(OperationContext.Current.GetCallbackChannel<INotificationEvent>());
            Console.WriteLine("Disconnect {0}", appId);
        }

        void INotificationEvent.OnNotificationChanged(NotificationChangeType type, List<string> ids)
        {
        }

        void INotificationEvent.OnShutdown()
        {
        }

        public List<NotificationItem> GetNotificationOnClient(NotificationActionState state, string appId)
        {
            lock (locker)
            {
                var list = items.Where(n => states[n.Id] == state
                    || (state == NotificationActionState.Displayed && states[n.Id] == NotificationActionState.Unacted)).ToList();
                Console.WriteLine("GetNotificationOnClient {0} for {1}: {2}", state, appId, list.Count);
                return list;
            }
        }

        public void SetActionState(string id, NotificationActionState state)
        {
            lock (locker)
            {
                Find(id);
                states[id] = state;
            }
            Console.WriteLine("SetActionState {0} {1}", id, state);
            Notify(NotificationChangeType.Update, new List<string> { id });
            Notify(NotificationChangeType.ActionState, new List<string> { id });
        }

        public NotificationActionState GetActionState(string id)
        {
            lock (locker)
            {
                return states.ContainsKey(id) ? states[id] : throw NotFound(id);
            }
        }

        public void Archive(string id)
        {
            SetActionState(id, NotificationActionState.Archived);
        }

        public void Delete(string id)
        {
            lock (locker)
            {
                items.Remove(Find(id));
                states.Remove(id);
            }
            Console.WriteLine("Delete {0}", id);
            Notify(NotificationChangeType.Remove, new List<string> { id });
        }

        public void DeleteCache()
        {
            List<string> ids;
            lock (locker)
            {
                ids = items.Select(n => n.Id).ToList();
                items.Clear();
                states.Clear();
            }
            Console.WriteLine("DeleteCache: {0} removed", ids.Count);
            Notify(NotificationChangeType.Remove, ids);
        }

        public List<NotificationSettingItem> GetRemindMeLaterListItem()
        {
            lock (locker)
            {
                return items.Where(n => states[n.Id] == NotificationActionState.UserRemindLater)
                    .Select(n => new NotificationSettingItem { Id = n.Id }).ToList();
            }
        }

        public void ResetsNewNotification()
        {
            Console.WriteLine("ResetsNewNotification: {0} new before", Interlocked.Exchange(ref newCount, 0));
        }

        public Response LogClickEvent(ClickEventObj clickEvent)
        {
            Console.WriteLine("[telemetry] click ClickItemName={0} ItemName={1}", clickEvent.ClickItemName, clickEvent.ItemName);
            return new Response { IsLoggingSuccessful = true };
        }

        public Response LogCustomEvent(CustomEventObj customEvent)
        {
            Console.WriteLine("[telemetry] custom EventName={0} EventData={1}", customEvent.EventName, customEvent.EventData);
            return new Response { IsLoggingSuccessful = true };
        }

        public Response LogNotificationEvent(NotificationEventObj notificationEvent)
        {
            Console.WriteLine("[telemetry] notification NotificationName={0} NotificationText={1}", notificationEvent.NotificationName, notificationEvent.NotificationText);
            return new Response { IsLoggingSuccessful = true };
        }

        public OSInfo GetOSInfo()
        {
            return new OSInfo { Version = windowsVersion };
        }

        public string GetLob()
        {
            return lob;
        }
    }
}
