/*
 * Client-side ICSLMService that forwards calls over named pipes to the bridge and license-manager
 * hosts. Init must succeed before any other call, because it creates the bridge channel and a
 * duplex license-manager channel. The callback object of that duplex channel is handed a reference
 * back to Manager. After that, the server methods forward to the bridge and then refresh IsRunning
 * from it.
 */
using System;
using System.ServiceModel;
using LANVERIX.Server.Config;
using LANVERIX.Server.Service.LicenseManager;
using LANVERIX.Server.DbAbstractions;
using LANVERIX.Server.Validation;

namespace LANVERIX.Server.Service
{
    public class LANVERIXServiceClient : ICSLMService
    {
        ChannelFactory<ICSLMServiceBridge> lanverixServiceBridgeFactory;
        DuplexChannelFactory<ILicenseManager> licenseManagerFactory;
        ICSLMServiceBridge service;
        public LicenseManagerCallback managerCallback;

        public bool IsRunning { get; private set; }

        public ILicenseManager Manager { get; private set; }

        public LANVERIXServiceClient()
        {

        }

        /// <summary>
        /// Makes up to ten attempts 700 ms apart; each builds fresh factories, channels and
        /// callback, and the bridge's ReInit must also succeed for the attempt to count. Failed
        /// factories are aborted before the pause. If all ten fail it throws after about seven
        /// seconds of sleeping.
        /// </summary>
        public void Init(ServerConfig config)
        {
            bool initialized = false;
            int triesCount = 10;
            for (int i = 0; i < triesCount; i++)
            {
                try
                {
                    managerCallback = new LicenseManagerCallback();
                    lanverixServiceBridgeFactory = new ChannelFactory<ICSLMServiceBridge>(new NetNamedPipeBinding(), new EndpointAddress("net.pipe://localhost/garriro/lanverix/cslmbridge"));
                    licenseManagerFactory = new DuplexChannelFactory<ILicenseManager>(new InstanceContext(managerCallback),new NetNamedPipeBinding(), new EndpointAddress("net.pipe://localhost/garriro/lanverix/licensemanager"));
                    service = lanverixServiceBridgeFactory.CreateChannel();
                    // The callback receives the manager wrapper only after it is built, because
                    // the wrapper needs the channel created with the callback's context.
                    this.Manager = new LANVERIX.ServiceBridge.LicenseManagerServiceClient() { Service = licenseManagerFactory.CreateChannel() };
                    this.managerCallback.Manager = this.Manager;
                    service.ReInit();
                    initialized = true;
                    LoggingContext.Current.Error("Init Success, try count: " + (i + 1).ToString());
                }
                catch (Exception x)
                {
                    LoggingContext.Current.Error("Init Error: " + x.Message + ", try count: " + (i + 1).ToString());
                    lanverixServiceBridgeFactory?.Abort();
                    licenseManagerFactory?.Abort();
                    System.Threading.Thread.Sleep(700);
                }
                if (initialized)
                {
                    break;
                }
            }
            if (!initialized)
            {
                throw new Exception("Failed to initialize. Please check service is running");
            }
        }

        public void RunMaintenance()
        {
            service.RunMaintenance();
        }

        public void StartServer()
        {
            service.StartServer();
            // IsRunning is read back from the bridge rather than assumed, so it reflects what the
            // server reports after the call.
            this.IsRunning = service.IsRunning();
        }

        public void StopServer()
        {
            service.StopServer();
            this.IsRunning = service.IsRunning();
        }

        public bool IsConfigured 
        {
            get
            {
                return service.IsConfigured();
            }
        }

        /// <summary>
        /// Always throws, whatever state Init left, so callers reaching Profile through this client
        /// must expect the exception.
        /// </summary>
        public LANVERIX.Server.Profile.AccountProfile Profile
        {
            get
            {
                throw new NotSupportedException("The account profile is not available through the service client");
            }
        }
    }
}
