/*
 * Keeps the one process-wide ICSLMService that the bridge forwards to; it stays null until
 * assigned, and access has no locking.
 */
using LANVERIX.Server;
using LANVERIX.Server.Config;
using LANVERIX.Server.Service;

namespace LANVERIX.ServiceBridge
{
    public static class ServiceContext
    {
        static ICSLMService current;

        public static ICSLMService Current
        {
            get
            {
                return current;
            }
            set
            {
                current = value;
            }
        }
    }
}
