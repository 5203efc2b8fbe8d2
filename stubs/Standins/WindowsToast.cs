// Stand-in for the Windows toast API (Windows.UI.Notifications, Windows.Data.Xml.Dom) over System.Xml:
// only the members ActionCenterPusher calls. Show prints the toast. A driver plays the user's answer:
// the STANDIN_TOAST_ACTION setting lists click, dismiss or fail, played in order on each shown toast;
// a test can call Activate, Dismiss or Fail itself.
using System;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Data.Xml.Dom
{
    public interface IXmlNode
    {
        object NodeValue { get; set; }

        XmlNamedNodeMap Attributes { get; }

        IXmlNode AppendChild(IXmlNode newChild);
    }

    public class XmlNode : IXmlNode
    {
        internal readonly System.Xml.XmlNode Node;

        internal XmlNode(System.Xml.XmlNode node)
        {
            Node = node;
        }

        public object NodeValue
        {
            get { return Node.Value; }
            set { Node.Value = value == null ? null : value.ToString(); }
        }

        public XmlNamedNodeMap Attributes
        {
            get { return new XmlNamedNodeMap(Node.Attributes); }
        }

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            Node.AppendChild(((XmlNode)newChild).Node);
            return newChild;
        }
    }

    public class XmlAttribute : XmlNode
    {
        internal XmlAttribute(System.Xml.XmlAttribute attribute) : base(attribute)
        {
        }

        public string Value
        {
            get { return Node.Value; }
            set { Node.Value = value; }
        }
    }

    public class XmlNamedNodeMap
    {
        private readonly System.Xml.XmlAttributeCollection attributes;

        internal XmlNamedNodeMap(System.Xml.XmlAttributeCollection attributes)
        {
            this.attributes = attributes;
        }

        public IXmlNode GetNamedItem(string name)
        {
            var node = attributes.GetNamedItem(name);
            return node == null ? null : new XmlNode(node);
        }

        public IXmlNode SetNamedItem(IXmlNode node)
        {
            attributes.SetNamedItem(((XmlNode)node).Node);
            return node;
        }
    }

    public class XmlNodeList
    {
        private readonly System.Xml.XmlNodeList nodes;

        internal XmlNodeList(System.Xml.XmlNodeList nodes)
        {
            this.nodes = nodes;
        }

        public IXmlNode this[int index]
        {
            get { return new XmlNode(nodes[index]); }
        }
    }

    public class XmlDocument : XmlNode
    {
        public XmlDocument() : base(new System.Xml.XmlDocument())
        {
        }

        private System.Xml.XmlDocument Document
        {
            get { return (System.Xml.XmlDocument)Node; }
        }

        public void LoadXml(string xml)
        {
            Document.LoadXml(xml);
        }

        public XmlNodeList GetElementsByTagName(string tagName)
        {
            return new XmlNodeList(Document.GetElementsByTagName(tagName));
        }

        public IXmlNode CreateTextNode(string data)
        {
            return new XmlNode(Document.CreateTextNode(data));
        }

        public XmlAttribute CreateAttribute(string name)
        {
            return new XmlAttribute(Document.CreateAttribute(name));
        }

        public IXmlNode SelectSingleNode(string xpath)
        {
            var node = Document.SelectSingleNode(xpath);
            return node == null ? null : new XmlNode(node);
        }
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;
    using Windows.Foundation;

    public enum ToastTemplateType
    {
        ToastImageAndText04,
    }

    public enum ToastDismissalReason
    {
        UserCanceled,
        ApplicationHidden,
        TimedOut,
    }

    public class ToastDismissedEventArgs
    {
        public ToastDismissalReason Reason { get; internal set; }
    }

    public class ToastFailedEventArgs
    {
        public Exception ErrorCode { get; internal set; }
    }

    public class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; private set; }

        public DateTimeOffset? ExpirationTime { get; set; }

        public event TypedEventHandler<ToastNotification, object> Activated;

        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;

        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;

        /// <summary>The user clicks the toast.</summary>
        public void Activate()
        {
            Activated?.Invoke(this, null);
        }

        public void Dismiss(ToastDismissalReason reason)
        {
            Dismissed?.Invoke(this, new ToastDismissedEventArgs { Reason = reason });
        }

        public void Fail(Exception error)
        {
            Failed?.Invoke(this, new ToastFailedEventArgs { ErrorCode = error });
        }
    }

    public class ToastNotifier
    {
        public const string ActionSetting = "STANDIN_TOAST_ACTION";

        private readonly string applicationId;

        internal ToastNotifier(string applicationId)
        {
            this.applicationId = applicationId;
        }

        public void Show(ToastNotification notification)
        {
            var xml = notification.Content;
            var texts = xml.GetElementsByTagName("text");
            Console.WriteLine("[toast] app={0} title={1} description={2} image={3} launch={4} expires={5:o}",
                applicationId, Text(texts[0]), Text(texts[1]),
                xml.SelectSingleNode("//image/@src").NodeValue,
                xml.SelectSingleNode("//toast/@launch")?.NodeValue,
                notification.ExpirationTime);
            var actions = Environment.GetEnvironmentVariable(ActionSetting) ?? string.Empty;
            foreach (var action in actions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Console.WriteLine("[toast] user: {0}", action.Trim());
                switch (action.Trim())
                {
                    case "click":
                        notification.Activate();
                        break;
                    case "dismiss":
                        notification.Dismiss(ToastDismissalReason.UserCanceled);
                        break;
                    case "fail":
                        notification.Fail(new InvalidOperationException("The toast could not be shown."));
                        break;
                }
            }
        }

        private static string Text(IXmlNode node)
        {
            return ((XmlNode)node).Node.InnerText;
        }
    }

    public static class ToastNotificationManager
    {
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            var xml = new XmlDocument();
            xml.LoadXml("<toast><visual><binding template=\"" + type + "\"><image id=\"1\" src=\"\"/>"
                + "<text id=\"1\"></text><text id=\"2\"></text><text id=\"3\"></text></binding></visual></toast>");
            return xml;
        }

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }
}
