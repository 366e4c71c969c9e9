/*
 * Exposes start, stop, maintenance and status calls over WCF and forwards each to the shared
 * ServiceContext.Current; when no context is set, commands do nothing and status queries report
 * false.
 */
using LANVERIX.Server;
using LANVERIX.Server.Config;
using LANVERIX.Server.Service;
using System;
using System.Linq;
using System.ServiceModel;

namespace LANVERIX.ServiceBridge
{
    /// <summary>
    /// One service instance serves every call, and Reentrant runs one call at a time but releases
    /// the lock while an outgoing call is in progress.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single)]
    public class LANVERIXServiceBridge : ICSLMServiceBridge 
    {
        public LANVERIXServiceBridge() 
        {
        }

        public void ReInit() 
        {
            // Reinitialises the existing context from the current config file.
            ServiceContext.Current?.Init(ServerConfigFile.Current);
        }
        
        public bool IsRunning()
        {
            return ServiceContext.Current?.IsRunning ?? false;
        }

        public void RunMaintenance()
        {
            ServiceContext.Current?.RunMaintenance();
        }

        public void StartServer()
        {
            LoggingContext.Current.Info("Starting Service Bridge");
            if (ServiceContext.Current == null)
            {
                ReInit();
            }
            ServiceContext.Current?.StartServer();
        }

        public void StopServer()
        {
            LoggingContext.Current.Info("Stopping Service Bridge");
            ServiceContext.Current?.StopServer();
        }

        public bool IsConfigured()
        {
            return ServiceContext.Current != null && ServiceContext.Current.IsConfigured;
        }
    }
}
