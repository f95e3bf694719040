using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the WCF session channel to the app server. The contract needs a session, so the
    /// binding is NetTcpBinding, without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Channel that every call goes through. It comes from ChannelFactory, so it is also an
        /// IClientChannel.
        /// </summary>
        public T Channel { get; private set; }

        /// <summary>
        /// valueA is the app server's host and valueB its port: net.tcp://valueA:valueB/.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = factory.CreateChannel();
        }
    }
}
