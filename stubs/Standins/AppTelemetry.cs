// Stand-in for the maker's telemetry plug-in contracts (Torritix.Tribbles.Plugins.AppTelemetry).
using System.Runtime.Serialization;
using System.ServiceModel;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Capabilities
{
    [ServiceContract]
    public interface IAppTelemetryApi
    {
        [OperationContract]
        Response LogClickEvent(ClickEventObj clickEvent);

        [OperationContract]
        Response LogCustomEvent(CustomEventObj customEvent);

        [OperationContract]
        Response LogNotificationEvent(NotificationEventObj notificationEvent);
    }
}

namespace Torritix.Tribbles.Plugins.AppTelemetry.Contracts
{
    [DataContract]
    public class Response
    {
        [DataMember] public bool IsLoggingSuccessful { get; set; }
        [DataMember] public string ErrorDetails { get; set; }
    }

    [DataContract]
    public abstract class EventObj
    {
        [DataMember] public string AppVersion { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string SecretKey { get; set; }
    }

    [DataContract]
    public class ClickEventObj : EventObj
    {
        [DataMember] public string ClickItemName { get; set; }
        [DataMember] public string ItemName { get; set; }
    }

    [DataContract]
    public class CustomEventObj : EventObj
    {
        [DataMember] public string EventName { get; set; }
        [DataMember] public string EventData { get; set; }
    }

    [DataContract]
    public class NotificationEventObj : EventObj
    {
        [DataMember] public string NotificationName { get; set; }
        [DataMember] public string NotificationText { get; set; }
    }
}
