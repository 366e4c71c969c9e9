/*
 * Publishes two WCF services over named pipes on the same local base address, told apart by their
 * endpoint names: the service bridge and the license manager. Each wrapper's Open builds,
 * configures and opens a fresh ServiceHost, and Close is a no-op until Open has run.
 */
using LANVERIX.Server;
using LANVERIX.Server.Service;
using LANVERIX.Server.Service.LicenseManager;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace LANVERIX.ServiceBridge
{
    public class LANVERIXServiceBridgeHost
    {
        public ServiceHost Host
        {
            get;
            private set;
        }

        public void Open()
        {
            // A closed ServiceHost cannot be reopened, so every Open creates a new one.
            Host = new ServiceHost(typeof(LANVERIXServiceBridge), new Uri("net.pipe://localhost/garriro/lanverix"));
            Host.AddServiceEndpoint(typeof(ICSLMServiceBridge), new NetNamedPipeBinding(), ServicePaths.LANVERIXServiceBridgeName);
            Host.Open();
        }

        public void Close()
        {
            Host?.Close();
        }
    }

    public class LicenseManagerServiceHost
    {
        public ServiceHost Host
        {
            get;
            private set;
        }

        public void Open()
        {
            Host = new ServiceHost(typeof(LicenseManagerService), new Uri("net.pipe://localhost/garriro/lanverix"));
            Host.AddServiceEndpoint(typeof(ILicenseManager), new NetNamedPipeBinding(), ServicePaths.LicenseManagerName);
            Host.Open();
        }

        public void Close()
        {
            Host?.Close();
        }
    }
}
