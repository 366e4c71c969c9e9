/*
 * Connects to the root service over a named pipe, making up to five attempts half a second apart.
 * A channel is returned only after Check answers "ready", and its factory is cached for later
 * calls. On any failure the factory is aborted and dropped, so the next attempt builds a new one.
 * After five failures it throws, having slept 2.5 seconds in total.
 */
using System;
using System.ServiceModel;

namespace LANVERIX.Server.Service
{
    public class LANVERIXRootServiceClient
    {
        private ChannelFactory<ICSLMRootService> factory;

        public ICSLMRootService GetService()
        {
            ChannelFactory<ICSLMRootService> fac = null;
            int tries;
            for (tries = 0; tries < 5; tries++)
            {
                try
                {
                    if (this.factory == null)
                    {
                        fac = new ChannelFactory<ICSLMRootService>(new NetNamedPipeBinding(), "net.pipe://localhost/garriro/lanverix/root");
                    }
                    else
                    {
                        fac = this.factory;
                    }
                    var srv = fac.CreateChannel();
                    var chk = srv.Check();
                    if (chk != "ready")
                    {
                        throw new Exception("Service does not report ready state");
                    }
                    this.factory = fac;
                    return srv;
                }
                catch (Exception x)
                {
                    LoggingContext.Current.Error("Failed to get LANVERIXRootService channel: " + x.Message);
                    fac?.Abort();
                    this.factory = null;
                }
                System.Threading.Thread.Sleep(500);
            }
            throw new Exception("Failed to connect to service");
        }
    }
}
