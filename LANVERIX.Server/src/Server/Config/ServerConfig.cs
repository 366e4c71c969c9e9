/*
 * Holds the server's settings: an account id, a listening port that defaults to DefaultPort, and
 * an auto-start flag that defaults to true. It is marked as a data contract so it can be
 * serialized both for service calls and for the settings file.
 */
using System.Runtime.Serialization;

namespace LANVERIX.Server.Config
{
    [DataContract]
    public class ServerConfig
    {
        public const int DefaultPort = 50250;

        public ServerConfig()
        {

        }

        public ServerConfig(ServerConfig source)
        {
            this.Assign(source);
        }

        /// <summary>
        /// Copies each of the three data members by hand, so a new member must be added here or
        /// copies will keep its default value.
        /// </summary>
        public void Assign(ServerConfig source)
        {
            this.CurrentAccountId = source.CurrentAccountId;
            this.ListeningPort = source.ListeningPort;
            this.AutoStartServer = source.AutoStartServer;
        }

        [DataMember]
        public int CurrentAccountId
        {
            get;
            set;
        }

        [DataMember]
        public int ListeningPort { get; set; } = DefaultPort;

        [DataMember]
        public bool AutoStartServer { get; set; } = true;
    }
}
