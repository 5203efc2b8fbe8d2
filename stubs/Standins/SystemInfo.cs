// Stand-in for the maker's system-info plug-in (Torritix.Tribbles.Plugins.SystemInfo): a client that
// asks the service for the OS version and the line of business.
using System.Runtime.Serialization;
using System.ServiceModel;
using Torritix.Client.Framework.Security.Client;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    [DataContract]
    public class OSInfo
    {
        [DataMember] public string Version { get; set; }
    }

    [ServiceContract]
    public interface ISystemInfoApi
    {
        [OperationContract]
        OSInfo GetOSInfo();

        [OperationContract]
        string GetLob();
    }

    public class SystemInfoService
    {
        public const string Address = "net.pipe://localhost/Torritix Foundation Services/Internal/SystemInfo/ISystemInfoApi";

        public OSInfo GetOSInfo()
        {
            return Call(api => api.GetOSInfo());
        }

        public string GetLob()
        {
            return Call(api => api.GetLob());
        }

        private static TResult Call<TResult>(System.Func<ISystemInfoApi, TResult> call)
        {
            var channel = new ClientAgentFactory<ISystemInfoApi>(Address).CreateChannel();
            try
            {
                return call(channel);
            }
            finally
            {
                ((ICommunicationObject)channel).Abort();
            }
        }
    }
}
