/*
 * Holds three feature flags and a branding string. All are set once in the constructor, and the
 * private setters allow no change from outside the class.
 */
namespace LANLAREL.Common.Agent.Proxy
{
    public class FeatureSupport
    {
        public FeatureSupport(bool commonSetting, bool notificationCenter, bool notificationAgent, string branding)
        {
            CommonSettingEnabled = commonSetting;
            NotificationCenterEnabled = notificationCenter;
            NotificationAgentEnabled = notificationAgent;
            Branding = branding;
        }

        public bool CommonSettingEnabled { get; private set; }

        public bool NotificationCenterEnabled { get; private set; }

        public bool NotificationAgentEnabled { get; private set; }

        public string Branding { get; private set; }
    }
}
