/*
 * Opens a WCF client channel for contract T over NetTcpBinding with transport security and keeps
 * it in Channel.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pServidor, string pPuerto)
        {
            NetTcpBinding xBinding = new NetTcpBinding(SecurityMode.Transport);
            EndpointAddress xDireccion = new EndpointAddress("net.tcp://" + pServidor + ":" + pPuerto + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(xBinding, xDireccion).CreateChannel();
        }
    }
}
