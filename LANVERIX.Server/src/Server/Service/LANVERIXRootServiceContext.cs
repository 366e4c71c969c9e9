/*
 * Holds the root service instance for the process, and any caller can replace it.
 */
namespace LANVERIX.Server.Service
{
    public static class LANVERIXRootServiceContext
    {
        public static ICSLMRootService Current { get; set; }
    }
}
