/*
 * Builds a throwaway license server: a LiteDB file in a unique temp folder, a LocalLicenseManager
 * filled through its own Add calls, and a TcpLicenseServer started on a free loopback port. The
 * database is set before anything is added. The key is added after the product and group whose ids
 * it refers to. SendLine and the Send, Reply and Request helpers each open a new connection, send
 * one line and read one line back. Dispose stops the server, closes the manager and removes the
 * folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LANVERIX.Models;
using LANVERIX.Server.DbAbstractions;
using LANVERIX.Server.LicenseManager;
using LANVERIX.Server.Servers;
using LANVERIX.ServerMessages;
using LiteDB;

namespace BackEnd.Tests
{
    /// <summary>
    /// A LocalLicenseManager on a LiteDB file in a temp folder, holding one product, one group and
    /// one key (MaxCount 1) added through the manager's own Add calls, behind a TcpLicenseServer
    /// on a free loopback port.
    /// </summary>
    sealed class TestLicenseServer : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps repeated or parallel runs in separate folders.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "lanverix-test-" + Guid.NewGuid().ToString("N"));
        public LocalLicenseManager Manager { get; } = new LocalLicenseManager();
        public LiteDBModelDBAbstraction Db { get; }
        public TcpLicenseServer Server { get; }
        public int Port { get; }
        public Product Product { get; } = new Product { Id = Guid.NewGuid(), Name = "Drafting", PassCode = new byte[] { 7, 8, 9 } };
        /// <summary>
        /// The description contains ';', the character that ends each field in the request lines
        /// built below.
        /// </summary>
        public Group Group { get; } = new Group { Name = "Design", Description = "Design; office" };
        public ProductKey Key { get; }

        public TestLicenseServer()
        {
            Directory.CreateDirectory(folder);
            Db = new LiteDBModelDBAbstraction(new LiteDatabase(Path.Combine(folder, "state.db")));
            Manager.SetDatabase(Db);
            Manager.AddProduct(Product);
            Manager.AddGroup(Group);
            Key = new ProductKey { KeyString = "AAAAA-BBBBB-CCCCC-DDDDD-E", MaxCount = 1, ValidTo = DateTime.UtcNow.AddDays(30), ProductId = Product.Id };
            Key.GroupMembership.Add(Group.Id);
            Manager.AddProductKey(Key);

            Port = FreePort();
            // The service builds its server on a thread with no synchronization context.
            var context = SynchronizationContext.Current;
            // The previous context is put back straight after construction, so only the server's
            // creation sees none.
            SynchronizationContext.SetSynchronizationContext(null);
            Server = new TcpLicenseServer(Port, Manager);
            SynchronizationContext.SetSynchronizationContext(context);
            Server.Start();
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose an unused port. The listener is stopped at once so the
            // number can be handed to another listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Sends one line and returns the reply line, or null when the server closes without one.
        /// </summary>
        public static string SendLine(int port, string line)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream))
            using (var writer = new StreamWriter(stream))
            {
                // After 5000 ms without data, ReadLine fails with an exception instead of waiting
                // forever.
                client.ReceiveTimeout = 5000;
                writer.WriteLine(line);
                writer.Flush();
                return reader.ReadLine();
            }
        }

        public string Send(string line)
        {
            return SendLine(Port, line);
        }

        public T Reply<T>(string line) where T : BaseServerMessage
        {
            // The cast throws InvalidCastException if the server answers with a different reply
            // type.
            return (T)new ServerMessageFactory().CreateReply(Send(line));
        }

        public Guid RequestSession()
        {
            return Reply<RequestSessionServerMessageReply>("request_session:msg_version=1;riid=AQID;").SessionId;
        }

        public RequestLicenseServerMessageReply RequestLicense(Guid sessionId, Guid groupId, Guid productId)
        {
            return Reply<RequestLicenseServerMessageReply>($"request_license:msg_version=1;sessionid={sessionId};groupid={groupId};productid={productId};");
        }

        public void Dispose()
        {
            Server.Stop();
            Manager.Close();
            Directory.Delete(folder, true);
        }
    }
}
