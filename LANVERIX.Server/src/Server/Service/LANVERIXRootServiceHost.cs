/*
 * Exposes one LANVERIXRootService instance through a named-pipe endpoint. Open reuses that
 * instance on later calls, so its state survives reopening, but builds a new ServiceHost each
 * time.
 */
using System;
using System.ServiceModel;

namespace LANVERIX.Server.Service
{
    public class LANVERIXRootServiceHost
    {
        ServiceHost host;

        public LANVERIXRootService Service { get; private set; }

        public void Open()
        {
            if (this.Service == null)
            {
                this.Service = new LANVERIXRootService();
            }
            host = new ServiceHost(this.Service, new Uri("net.pipe://localhost/garriro/lanverix"));
            host.AddServiceEndpoint(typeof(ICSLMRootService), new NetNamedPipeBinding(), ServicePaths.RootServiceName);
            host.Open();
        }
    }
}
