// Stand-in for the maker's client framework (Torritix.Client.Framework): only the members the
// programs call. ClientAgentFactory maps the service's net.pipe addresses onto net.tcp on this
// machine, because Mono's WCF has no duplex over named pipes. A channel that has not opened within
// a few seconds is aborted and made anew, because Mono's listener can leave an accepted connection
// waiting until the next one arrives.
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Torritix.Tribbles.Common.Logging;

namespace Torritix.Client.Framework
{
    public static class Tryblock
    {
        public static ILog DefaultLog { get; set; }

        /// <summary>
        /// Runs the action; an exception is logged to the given log or DefaultLog and handed to
        /// onException. The final action always runs.
        /// </summary>
        public static void Run(Action action, ILog log = null, Action<Exception> onException = null, Action finalAction = null)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                var logger = log ?? DefaultLog;
                if (logger != null)
                {
                    logger.Error(ex);
                }
                if (onException != null)
                {
                    onException(ex);
                }
            }
            finally
            {
                if (finalAction != null)
                {
                    finalAction();
                }
            }
        }
    }
}

namespace Torritix.Client.Framework.Security.Client
{
    public class AppAuthenticationTimoutException : Exception
    {
    }

    public class ClientAgentFactory<T>
    {
        public const string PortSetting = "STANDIN_PORT";
        public const int DefaultPort = 8731;
        private static readonly TimeSpan OpenWait = TimeSpan.FromSeconds(3);

        private readonly EndpointAddress address;
        private readonly InstanceContext callbackInstance;
        private readonly NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);

        public ClientAgentFactory(string address, InstanceContext callbackInstance = null, TimeSpan? timeout = null)
        {
            this.address = new EndpointAddress(MapAddress(address));
            this.callbackInstance = callbackInstance;
            if (timeout.HasValue)
            {
                binding.OpenTimeout = binding.SendTimeout = timeout.Value;
            }
        }

        /// <summary>
        /// net.pipe://localhost/&lt;path&gt; becomes net.tcp://localhost:&lt;port&gt;/&lt;path&gt;, the
        /// port coming from the STANDIN_PORT setting.
        /// </summary>
        public static Uri MapAddress(string address)
        {
            var pipe = new Uri(address);
            var port = Environment.GetEnvironmentVariable(PortSetting);
            return new UriBuilder(pipe) { Scheme = "net.tcp", Port = string.IsNullOrEmpty(port) ? DefaultPort : int.Parse(port) }.Uri;
        }

        /// <summary>
        /// Returns the channel opened, so that calls made on it at once from several threads all go through.
        /// Mono waits for ever for a connection its listener has not woken to, so a channel that is not
        /// open within OpenWait is aborted, and a fresh one wakes the listener.
        /// </summary>
        public T CreateChannel()
        {
            while (true)
            {
                var channel = callbackInstance != null
                    ? new DuplexChannelFactory<T>(callbackInstance, binding, address).CreateChannel()
                    : new ChannelFactory<T>(binding, address).CreateChannel();
                var open = Task.Run(() => ((ICommunicationObject)channel).Open());
                if (Task.WaitAny(new Task[] { open }, OpenWait) == 0)
                {
                    open.GetAwaiter().GetResult();
                    return channel;
                }
                ((ICommunicationObject)channel).Abort();
            }
        }
    }
}
