using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal de sesion hacia el servidor de aplicaciones
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// host is the application server's host name and port its TCP port. The channel is
        /// created over net.tcp without security, which gives the session that the contract needs.
        /// </summary>
        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            Channel = factory.CreateChannel();
            // The factory serves this one channel, so it goes when the channel is closed or aborted.
            ((ICommunicationObject)Channel).Closed += delegate { factory.Abort(); };
        }

        public T Channel { get; private set; }
    }
}
