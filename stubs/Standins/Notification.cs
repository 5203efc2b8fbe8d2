// Stand-in for the maker's notification plug-in contracts (Torritix.Foundation.Plugins.Notification):
// the retrieve and subscription services, the callback contract and the types the programs read.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Torritix.Foundation.Plugins.Notification
{
    public enum NotificationActionState
    {
        UnKnown,
        Invalid,
        Unacted,
        Displayed,
        Read,
        ActionTaken,
        UserRemindLater,
        Deleted,
        Archived,
    }

    public enum NotificationChangeType
    {
        None,
        Add,
        Remove,
        Update,
        ActionState,
        CancelDisplay,
    }

    [DataContract]
    public class NotificationItem
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public string IconPath { get; set; }
        [DataMember] public string Severity { get; set; }
        [DataMember] public string Action1Text { get; set; }
        [DataMember] public string Action1Uri { get; set; }
        [DataMember] public bool ShowToast { get; set; }
        [DataMember] public DateTime CreateDate { get; set; }
        [DataMember] public DateTime EndDate { get; set; }
    }

    [DataContract]
    public class NotificationSettingItem
    {
        [DataMember] public string Id { get; set; }
    }

    [DataContract]
    public class FaultInformation
    {
        [DataMember] public string Message { get; set; }
    }

    public class NotificationException : Exception
    {
        public NotificationException(string message) : base(message)
        {
        }
    }

    [ServiceContract]
    public interface INotificationRetrieveAPI
    {
        [OperationContract, FaultContract(typeof(FaultInformation))]
        void Delete(string id);

        [OperationContract, FaultContract(typeof(FaultInformation))]
        void SetActionState(string id, NotificationActionState state);

        [OperationContract, FaultContract(typeof(FaultInformation))]
        NotificationActionState GetActionState(string id);

        [OperationContract, FaultContract(typeof(FaultInformation))]
        void Archive(string id);

        [OperationContract, FaultContract(typeof(FaultInformation))]
        void DeleteCache();

        [OperationContract, FaultContract(typeof(FaultInformation))]
        List<NotificationItem> GetNotificationOnClient(NotificationActionState state, string appId);

        [OperationContract, FaultContract(typeof(FaultInformation))]
        List<NotificationSettingItem> GetRemindMeLaterListItem();

        [OperationContract, FaultContract(typeof(FaultInformation))]
        void ResetsNewNotification();
    }

    /// <summary>
    /// The callback contract; the subscription contract derives from it, so an object that
    /// implements the subscription contract can stand as its own callback.
    /// </summary>
    public interface INotificationEvent
    {
        [OperationContract(IsOneWay = true)]
        void OnNotificationChanged(NotificationChangeType type, List<string> ids);

        [OperationContract(IsOneWay = true)]
        void OnShutdown();
    }

    [ServiceContract(CallbackContract = typeof(INotificationEvent))]
    public interface INotificationSubscriptionAPI : INotificationEvent
    {
        [OperationContract]
        void Connect(string appId);

        [OperationContract]
        void Disconnect(string appId);
    }
}
