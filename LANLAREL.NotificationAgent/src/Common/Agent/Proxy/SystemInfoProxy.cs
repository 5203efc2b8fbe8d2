/*
 * Wraps SystemInfoService to read the OS version and the Lob value, caching each after its first
 * successful read, and derives brand and OS checks from them. LoadSupportFeatures blocks until a
 * Lob read succeeds, then builds a FeatureSupport from those checks and publishes it through
 * ObjectService.Feature, so code reading that property depends on this method having run first.
 */
using System;
using System.ServiceModel;
using LANLAREL.SDK;
using log4net;
using LANLAREL.Common.Agent.Modules;
using Torritix.Tribbles.Plugins.SystemInfo;

namespace LANLAREL.Common.Agent.Proxy
{
    internal class SystemInfoProxy
    {
        private  ILog logger;

        public  Version osVersion;

        public  string lob;

        public SystemInfoProxy()
        {
            logger= ObjectService.Logger;
        }

        public Version OSVersion
        {
            get
            {
                // Cached after the first parse, so the service is queried once per proxy; a string
                // that Version.Parse rejects throws here and nothing is cached.
                if( osVersion != null ) return osVersion;

                var systemInfoService = new SystemInfoService();

                var osInfo = systemInfoService.GetOSInfo();

                osVersion = Version.Parse( osInfo.Version );

                return osVersion;
            }
            protected set
            {
                osVersion = value;
            }
        }

        public string Lob
        {
            get
            {

                // Only a non-empty result counts as cached: a null or empty answer from GetLob
                // means the service is asked again on the next read.
                if( !string.IsNullOrEmpty( lob ) ) return lob;

                var systemInfoService = new SystemInfoService();

                lob = systemInfoService.GetLob();

                return lob;
            }
            protected set
            {
                lob = value;
            }
        }

		public bool IsCyberel
		{
			get 
			{ 
				// Case-insensitive, so "CYBEREL" also matches; reading Lob may call the service.
				return "cyberel".Equals(this.Lob, StringComparison.InvariantCultureIgnoreCase);
			}
		}

        public  bool OsWin7OrWin8
        {
            get
            {
                // Example: version 6.3 gives Major 6, Minor 3, so win8 is true; 6.1 sets win7
                // instead; 6.0 or 10.0 make both false.
                bool win8 = this.OSVersion.Major == 6 &&
                ( this.OSVersion.Minor == 2 || this.OSVersion.Minor == 3 );
				bool win7 = (this.OSVersion.Major == 6 && this.OSVersion.Minor == 1);
				return win8 || win7;
            }
        }

        public bool OsWin10{
            get{
                // Checks only the major number, so any 10.x version counts.
                return ( this.OSVersion.Major== 10 );
            }
        }

        public void LoadSupportFeatures()
        {

            logger.Info( "Load support features." );
            
            // Captured by the delegate below, so the count carries across loop iterations.
            int probeCount = 0;

            //waiting for service layer up.
            Func<bool> probeServiceLayer = delegate()
            {
                try
                {
                    // The count rises before each attempt, so once more than MaxTryCount probes
                    // have run the process exits with code 0 instead of waiting forever.
                    if( ++probeCount > CommonConst.MaxTryCount )
                        System.Environment.Exit( 0 );
                    // Reading Lob is the readiness test; success also fills the cache that
                    // IsCyberel reads below.
                    var lob = this.Lob;
                }
                catch( System.Exception ex )
                {
                    // Any exception is taken to mean the service is not up yet; the loop sleeps
                    // TryInterval and probes again.
                    return false;
                }

                return true;
            };

            while( ! probeServiceLayer() )
            {
                logger.Info( "Waiting for service ready." );
                System.Threading.Thread.Sleep( CommonConst.TryInterval );
            }
            
            bool commonSettingEnabled = true;

            // The Notification Center is offered only for brands other than Cyberel, and only when
            // the OS major version is not 10.
            bool notificationCenterEnabled = (!IsCyberel && !OsWin10);

            bool notificationAgentEnabled = true;

            // Example: Lob "CYBEREL" gives "Cyberel" and turns the Notification Center off; any
            // other Lob gives "Torritix".
            string brandName = ( IsCyberel ? "Cyberel" : "Torritix" );


            //init feature support object.
            FeatureSupport featureSupport = new FeatureSupport( commonSettingEnabled,
                                                               notificationCenterEnabled,
                                                               notificationAgentEnabled, brandName );
            // Replaces any earlier FeatureSupport, so calling this again republishes freshly
            // computed flags.
            ObjectService.Feature = featureSupport;
        }
    }

    
}
