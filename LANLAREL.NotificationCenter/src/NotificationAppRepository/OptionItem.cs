using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Remoting.Messaging;

namespace NotificationAppRepository
{
    // Used to store items for menu choice settings.
    public class OptionItem 
    {
        /// <summary>
        /// Value is the stored choice, and Text is the label shown for it.
        /// </summary>
        public string Value { get; set; }
        public string Text { get; set; }
    }
}
