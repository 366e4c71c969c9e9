/*
 * In-process ICSLMService that runs the license manager against the configured account's LiteDB
 * store and serves it over TCP. Init stops any running server, reopens the profile, hands its
 * store to the manager, loads data and runs maintenance. IsConfigured is set only if all of that
 * succeeded. StartServer does nothing until then, and a second start is ignored while running.
 */
using LANVERIX.Server.Config;
using LANVERIX.Server.DbAbstractions;
using LANVERIX.Server.LicenseManager;
using LANVERIX.Server.Profile;
using LANVERIX.Server.Servers;
using LANVERIX.Server.Service.LicenseManager;
using LANVERIX.Server.Validation;
using System;

namespace LANVERIX.Server.Service
{
    public class LocalLANVERIXService : ICSLMService
    {
        private LicenseManagerMaintenance maintenance;
        private TcpLicenseServer server;
        private ServerConfig config;

        public bool IsRunning { get; private set; }

        public ILicenseManager Manager { get; private set; }

        public AccountProfile Profile { get; private set; }

        public bool IsConfigured { get; private set; }

        /// <summary>
        /// The manager and its maintenance live as long as this object; Init only swaps the
        /// database beneath the manager.
        /// </summary>
        public LocalLANVERIXService()
        {
            Manager = new LocalLicenseManager();
            this.maintenance = new LicenseManagerMaintenance(this.Manager);
        }

        /// <summary>
        /// Init always leaves the TCP server stopped, even if it was running, so callers restart it
        /// themselves. Any failure is logged and leaves IsConfigured false, so a later StartServer
        /// returns without starting.
        /// </summary>
        public void Init(ServerConfig config)
        {
            StopServer();
            this.IsConfigured = false;
            try
            {
                this.config = config;
                // The store allows one open at a time, so the profile of an earlier Init is closed.
                this.Profile?.Close();
                this.Profile = new AccountProfile(config.CurrentAccountId);
                var localMngr = this.Manager as LocalLicenseManager;
                localMngr?.SetDatabase(new LiteDBModelDBAbstraction(this.Profile.Database));
                this.Manager.Populate();
                this.maintenance.Maintain();
                this.IsConfigured = true;
            }
            catch (Exception x)
            {
                LoggingContext.Current.Error("Error on LocalLANVERIXService.Init: " + x.Message);
            }
        }

        public void RunMaintenance()
        {
            this.maintenance.Maintain();
        }

        public void StartServer()
        {
            if (this.IsRunning || !this.IsConfigured)
            {
                return;
            }

            this.server = new TcpLicenseServer(config.ListeningPort, this.Manager);
            this.server.Start();
            this.IsRunning = true;
        }

        /// <summary>
        /// Also works when nothing was started, which is why Init can call it first.
        /// </summary>
        public void StopServer()
        {
            this.server?.Stop();
            this.server = null;
            this.IsRunning = false;
        }
    }
}
