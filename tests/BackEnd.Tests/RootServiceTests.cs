/*
 * Drives LANVERIXRootService in-process the way the manager does. It configures an account, starts
 * the service and opens a LANVERIXServiceBridge onto it, then changes the port and the account
 * while the server keeps running. Protocol lines sent through TestLicenseServer.SendLine show that
 * each port really serves. ServiceContext.Current is static state shared by the root service and
 * the bridge, so Dispose tears it down and restores the settings file before the next test.
 */
using System;
using System.IO;
using LANVERIX.Models;
using LANVERIX.Server.Config;
using LANVERIX.Server.Profile;
using LANVERIX.Server.Service;
using LANVERIX.ServiceBridge;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The root service in-process, as the manager drives it over its pipes. It keeps its
    /// settings under the machine's fixed settings folder, so the file there is put back after.
    /// </summary>
    public class RootServiceTests : IDisposable
    {
        /// <summary>
        /// Dispose deletes the profile folder for this account id, so the test's account data does
        /// not outlast the test.
        /// </summary>
        const int AccountId = 990017;
        /// <summary>
        /// Field initializers run before the test, so the settings file and a copy of the current
        /// config are captured before anything changes. A null here means no settings file existed.
        /// </summary>
        readonly string savedSettings = ServerConfigFile.DefaultConfigExists ? File.ReadAllText(ServerConfigFile.DefaultFileName) : null;
        readonly ServerConfig savedConfig = new ServerConfig(ServerConfigFile.Current);
        readonly LANVERIXRootService root = new LANVERIXRootService();

        public void Dispose()
        {
            // The server is stopped and the profile closed before the shared context is cleared,
            // so the profile folder deleted at the end is no longer in use.
            ServiceContext.Current?.StopServer();
            ServiceContext.Current?.Profile?.Close();
            ServiceContext.Current = null;
            root.StopService();
            ServerConfigFile.Current.Assign(savedConfig);
            if (savedSettings == null)
                File.Delete(ServerConfigFile.DefaultFileName);
            else
                File.WriteAllText(ServerConfigFile.DefaultFileName, savedSettings);
            Directory.Delete(AccountProfile.GetProfilePath(AccountId), true);
        }

        [Fact]
        public void ConfigureStartServeMoveToANewPortAndSignInAgain()
        {
            int port = TestLicenseServer.FreePort();
            ServerConfigFile.Current.ListeningPort = port;
            root.ConfigureAccount(new Account { AccountId = AccountId, Email = "admin@example.test", Token = Guid.NewGuid(), TokenValidTo = DateTime.UtcNow.AddDays(1) });
            Assert.Equal("admin@example.test", root.GetAccount().Email);
            Assert.True(ServiceContext.Current.IsConfigured);

            // The manager's start: StartService, then the bridge's ReInit and StartServer.
            Assert.Equal(StartupResult.Success, root.StartService());
            Assert.True(root.IsServiceRunning());
            // The manager's channels go to the hosts serving this context; changes keep it.
            var context = ServiceContext.Current;
            var bridge = new LANVERIXServiceBridge();
            bridge.ReInit();
            Assert.True(bridge.IsConfigured());
            bridge.StartServer();
            Assert.True(bridge.IsRunning());
            Assert.StartsWith("request_session_reply:", TestLicenseServer.SendLine(port, "request_session:msg_version=1;riid=AQID;"));

            int newPort = TestLicenseServer.FreePort();
            // Copies the current config with only the port changed. The same context must stay
            // current and the bridge must still report running.
            root.SetConfig(new ServerConfig(root.GetConfig()) { ListeningPort = newPort });
            Assert.Same(context, ServiceContext.Current);
            Assert.True(bridge.IsRunning());
            Assert.StartsWith("request_session_reply:", TestLicenseServer.SendLine(newPort, "request_session:msg_version=1;riid=AQID;"));
            // A fresh ServerConfigFile read from disk shows that SetConfig also saved the new
            // port.
            Assert.Equal(newPort, new ServerConfigFile().Load(ServerConfigFile.DefaultFileName).ListeningPort);
            // Both sessions live in the same account's store.
            Assert.Equal(2, ServiceContext.Current.Manager.Sessions.Count);
            // Same account id, new e-mail and no token: the context is kept, stays configured and
            // keeps running.
            root.ConfigureAccount(new Account { AccountId = AccountId, Email = "other@example.test" });
            Assert.Equal("other@example.test", root.GetAccount().Email);
            Assert.Same(context, ServiceContext.Current);
            Assert.True(ServiceContext.Current.IsConfigured);
            Assert.True(ServiceContext.Current.IsRunning);
        }
    }
}
