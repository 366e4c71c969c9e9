/*
 * Sets up logging, opens the root service host and starts the service behind it, then starts the
 * TCP license server only if startup succeeded and the config asks for it. The main thread blocks
 * on an event that Ctrl+C sets, then shuts down in reverse order: server, service, log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LANVERIX.Server;
using LANVERIX.Server.Config;
using LANVERIX.Server.Service;
using LANVERIX.ServiceBridge;

namespace LANVERIX.Service
{
    /// <summary>
    /// Starts the service: the root WCF host, the service behind it and, when AutoStartServer, the
    /// TCP license server. Runs until Ctrl+C.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Trace.Listeners.Add(new ConsoleTraceListener());
            LoggingContext.Current = new TextFileLogging(Path.Combine(LANVERIXServerPaths.BaseSettings, "lanverix.log"));

            var host = new LANVERIXRootServiceHost();
            host.Open();
            var result = host.Service.StartService();
            if (result == StartupResult.Success && ServerConfigFile.Current.AutoStartServer)
            {
                ServiceContext.Current.StartServer();
            }
            Console.WriteLine(result);
            // The null-conditional compare treats a missing context as not running.
            if (ServiceContext.Current?.IsRunning == true)
            {
                Console.WriteLine("Listening on port " + ServerConfigFile.Current.ListeningPort);
            }

            var stop = new ManualResetEvent(false);
            // Cancelling the key press keeps the runtime from ending the process, so the shutdown
            // steps below still run.
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();

            // The log is disposed last, so stopping the server and the service can still write to
            // it.
            ServiceContext.Current?.StopServer();
            host.Service.StopService();
            LoggingContext.Current.Dispose();
        }
    }
}
