/*
 * Root service that saves server settings and starts the inner hosts. ConfigureAccount and
 * SetConfig save the shared configuration file and then call ResetService. ResetService stops the
 * TCP server if it was running, re-initializes ServiceContext.Current from the saved file and
 * restarts the server. StartService replaces ServiceContext.Current with a new
 * LocalLANVERIXService and opens the bridge and license-manager hosts; StopService closes those
 * hosts.
 */
using System;
using System.Linq;
using System.ServiceModel;
using LANVERIX.Models;
using System.IO;
using LANVERIX.Server.Config;
using LANVERIX.Server.Profile;
using LANVERIX.ServiceBridge;

namespace LANVERIX.Server.Service
{
    /// <summary>
    /// One shared instance handling one call at a time, so all clients share the fields below and
    /// calls never interleave.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Single, InstanceContextMode = InstanceContextMode.Single)]
    public class LANVERIXRootService : ICSLMRootService
    {
        LANVERIXServiceBridgeHost lanverixHost;
        LicenseManagerServiceHost lmHost;

        bool isRunning;

        public LANVERIXRootService()
        {

        }

        /// <summary>
        /// Serves as the liveness probe; the client compares the reply against this exact string.
        /// </summary>
        public string Check()
        {
            return "ready";
        }

        public void ConfigureAccount(Account account)
        {
            ServerConfigFile.Current.CurrentAccountId = account.AccountId;
            ServerConfigFile.SaveCurrent();
            // Signing in again to the running account: its store must be closed before it is
            // opened here.
            ServiceContext.Current?.Profile?.Close();
            // Create writes the account's JSON and opens its store, and closing it straight away
            // frees the store for the Init that ResetService runs.
            var profile = AccountProfile.Create(account);
            profile.Close();
            this.ResetService();
        }

        /// <summary>
        /// Returns null when no account is configured, with an id of 0 meaning none; otherwise
        /// reads the saved account from disk.
        /// </summary>
        public Account GetAccount()
        {
            var cfg = ServerConfigFile.Current;
            if (cfg == null || cfg.CurrentAccountId == 0)
            {
                return null;
            }
            return AccountProfile.CreateAccount(cfg.CurrentAccountId);
        }

        public ServerConfig GetConfig()
        {
            return ServerConfigFile.Current;
        }

        /// <summary>
        /// Configured means only that the configuration file exists; its contents are not checked.
        /// </summary>
        public bool IsConfigured()
        {
            return File.Exists(ServerConfigFile.DefaultFileName);
        }

        public bool IsServiceRunning()
        {
            return this.isRunning;
        }

        public void SetConfig(ServerConfig config)
        {
            // The shared config is updated and saved before the reset, so Init reads the new
            // values.
            ServerConfigFile.Current.Assign(config);
            ServerConfigFile.SaveCurrent();
            this.ResetService();
        }

        /// <summary>
        /// Errors from Init or StartServer are logged, not thrown, so callers of ConfigureAccount
        /// and SetConfig see no failure.
        /// </summary>
        private void ResetService()
        {
            bool wasServerRunning = false;
            if (ServiceContext.Current != null)
            {
                wasServerRunning = ServiceContext.Current.IsRunning;
            }
            if (wasServerRunning)
            {
                ServiceContext.Current.StopServer();
            }

            // The manager's channels stay open to the running hosts; Init below applies the change.
            if (!this.isRunning)
            {
                StopService();
                StartService();
            }

            try
            {
                var serviceContext = ServiceContext.Current;
                serviceContext?.Init(ServerConfigFile.Current);
                if (wasServerRunning)
                {
                    serviceContext?.StartServer();
                }
            }
            catch (Exception ex)
            {
                LoggingContext.Current.Error("Failed to reset service: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns NotConfigured without touching anything when no config file exists. Otherwise
        /// any previous hosts are closed first, so two calls never leave two sets open. Any
        /// exception is logged and reported as Error, with isRunning left false.
        /// </summary>
        public StartupResult StartService()
        {
            if (!IsConfigured())
            {
                return StartupResult.NotConfigured;
            }

            StopService();
            try
            {
                // The service replaced here holds the account's store open; close it first.
                ServiceContext.Current?.Profile?.Close();
                ServiceContext.Current = new LocalLANVERIXService();
                ServiceContext.Current.Init(ServerConfigFile.Current);

                lanverixHost = new LANVERIXServiceBridgeHost();
                lmHost = new LicenseManagerServiceHost();
                lanverixHost.Open();
                lmHost.Open();
                isRunning = true;
                return StartupResult.Success;
            }
            catch (Exception ex)
            {
                LoggingContext.Current.Error("Error starting LANVERIXRootService: " + ex.Message);
            }
            return StartupResult.Error;
        }

        /// <summary>
        /// isRunning is cleared first and each host's Close is tried on its own, so a failure
        /// closing one still lets the other close, and both fields are nulled either way.
        /// </summary>
        public void StopService()
        {
            isRunning = false;
            try
            {
                try
                {
                    this.lanverixHost?.Close();
                }
                catch
                {

                }

                try
                {
                    this.lmHost?.Close();
                }
                catch
                {

                }
            }
            finally
            {
                this.lanverixHost = null;
                this.lmHost = null;
            }
        }
    }
}
