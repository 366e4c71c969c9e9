/*
 * Defines the WCF contract for controlling the server service: starting and stopping it, reporting
 * its state, and reading or replacing the account and the ServerConfig.
 */
using System.ServiceModel;

namespace LANVERIX.Server.Service
{
    [ServiceContract]
    public interface ICSLMRootService
    {
        [OperationContract]
        StartupResult StartService();

        /// <summary>
        /// One-way, so the caller gets no reply or fault and cannot tell whether stopping
        /// succeeded.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void StopService();

        [OperationContract]
        bool IsConfigured();

        [OperationContract]
        bool IsServiceRunning();

        [OperationContract(IsOneWay = false)]
        string Check();

        [OperationContract(IsOneWay = true)]
        void ConfigureAccount(LANVERIX.Models.Account account);

        [OperationContract(IsOneWay = false)]
        LANVERIX.Models.Account GetAccount();

        [OperationContract()]
        LANVERIX.Server.Config.ServerConfig GetConfig();

        /// <summary>
        /// Also one-way, so an error while applying the config is not reported back to the caller.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetConfig(LANVERIX.Server.Config.ServerConfig config);

    }
}
