/*
 * Asks for the main UI by publishing a ToMainUIEvent on the shared event bus, with GlobalSender as
 * the sender.
 */
namespace NotificationCenter.ServiceProxy.Interfaces
{
    class UINavigationHandler
    {
        public static void ToMainUI(string additionalData)
        {
            ToMainUIEvent argument = null;

            // Blank or whitespace data publishes a null event rather than an empty one.
            if (!string.IsNullOrWhiteSpace(additionalData))
            {
                argument = new ToMainUIEvent()
                {
                    AdditionalData = additionalData
                };
            }

            ObjectService.EventBus.Publish(ObjectService.GlobalSender, argument);
        }

        public class ToMainUIEvent
        {
            public string AdditionalData { get; set; }
        }
    }
}
