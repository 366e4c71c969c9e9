/*
 * Declares the in-process control contract of the license server service and a WCF bridge contract
 * that exposes its lifecycle to other processes, plus the named-pipe address, service names and a
 * startup result. The bridge turns the IsRunning and IsConfigured properties into request-reply
 * calls and replaces Init(config) with a parameterless ReInit.
 */
using LANVERIX.Server.Config;
using LANVERIX.Server.Service.LicenseManager;
using System.ServiceModel;

namespace LANVERIX.Server.Service
{
    public interface ICSLMService
    {
        void Init(ServerConfig config);

        bool IsRunning { get; }

        void StartServer();

        void StopServer();

        void RunMaintenance();

        ILicenseManager Manager { get; }

        LANVERIX.Server.Profile.AccountProfile Profile { get; }

        bool IsConfigured { get; }

    }

    [ServiceContract]
    public interface ICSLMServiceBridge
    {
        [OperationContract(IsOneWay = true)]
        void ReInit();

        [OperationContract]
        bool IsRunning();

        [OperationContract(IsOneWay = true)]
        void StartServer();

        [OperationContract(IsOneWay = true)]
        void StopServer();

        [OperationContract(IsOneWay = true)]
        void RunMaintenance();

        [OperationContract]
        bool IsConfigured();
    }

    public static class ServicePaths
    {
        public const string Endpoint = "net.pipe://localhost/examplevendor/lanverix";

        #region Service Names

        public const string RootServiceName = "root";
        public const string LANVERIXServiceBridgeName = "cslmbridge";
        public const string LicenseManagerName = "licensemanager";

        #endregion
    }

    public enum StartupResult
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 of an uninitialised StartupResult matches
        /// no named member.
        /// </summary>
        Success = 1,
        NotConfigured,
        Error
    }
}
