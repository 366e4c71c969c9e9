/*
 * Drives the line-based license protocol over TCP. Each message is one text line of the form
 * name:key=value;... and each reply is one line parsed into a typed reply object. The session id
 * from request_session is carried in every later message, and a successful checkout's id is used
 * for the renewals and the return. Replies are cast to the expected type, so an unexpected reply
 * throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using LANVERIX.ServerMessages;

namespace Examples
{
    /// <summary>
    /// LANVERIX (001): a license client. Asks the server for a session and its groups and, given a
    /// group and a product, checks a license out, renews it, returns it and closes the session,
    /// printing each reply as ServerMessageFactory.CreateReply parses it.
    /// </summary>
    static class LicenseClientExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: client <host> <port> [groupid productid]");
                return 1;
            }
            // Every send opens a new connection, so the session lives on the server, not in the
            // socket.
            Func<string, BaseServerMessage> send = line => Send(args[0], int.Parse(args[1]), line);
            string riid = Convert.ToBase64String(Encoding.UTF8.GetBytes(Environment.MachineName));

            var session = (RequestSessionServerMessageReply)send($"request_session:msg_version=1;riid={riid};");
            var groups = (GetGroupsServerMessageReply)send($"get_groups:msg_version=1;sessionid={session.SessionId};");
            foreach (var group in groups.Groups)
                Console.WriteLine($"  group {group.Id} {group.Name}: {group.Description}");
            if (args.Length >= 4)
            {
                var license = (RequestLicenseServerMessageReply)send($"request_license:msg_version=1;sessionid={session.SessionId};groupid={args[2]};productid={args[3]};");
                if (license.IsSuccess)
                {
                    // The first renewal has no predecessor; the next one names it through
                    // prev_renewalid, forming a chain.
                    var renewal = (RenewCheckOutServerMessageReply)send($"checkout_renew:msg_version=1;sessionid={session.SessionId};checkoutid={license.CheckOutId};isfirst=true;");
                    send($"checkout_renew:msg_version=1;sessionid={session.SessionId};checkoutid={license.CheckOutId};isfirst=false;prev_renewalid={renewal.RenewalId};");
                    send($"return_checkout:msg_version=1;sessionid={session.SessionId};checkoutid={license.CheckOutId};");
                }
            }
            send($"close_session:msg_version=1;sessionid={session.SessionId};");
            return 0;
        }

        static BaseServerMessage Send(string host, int port, string line)
        {
            using (var client = new TcpClient(host, port))
            using (var reader = new StreamReader(client.GetStream()))
            using (var writer = new StreamWriter(client.GetStream()))
            {
                writer.WriteLine(line);
                // The writer buffers, so without Flush the line may not leave before ReadLine
                // blocks waiting for the reply.
                writer.Flush();
                var reply = new ServerMessageFactory().CreateReply(reader.ReadLine());
                if (reply == null)
                    throw new Exception("No reply to " + line);
                // The group list is left out, and byte arrays such as a pass code print as Base64,
                // which keeps the printed line readable.
                var values = reply.GetType().GetProperties()
                    .Where(p => p.PropertyType != typeof(System.Collections.Generic.IReadOnlyList<LANVERIX.Models.Group>))
                    .Select(p => $"{p.Name}={(p.GetValue(reply) is byte[] bytes ? Convert.ToBase64String(bytes) : p.GetValue(reply))}");
                Console.WriteLine($"{reply.GetType().Name}: {string.Join(", ", values)}");
                return reply;
            }
        }
    }
}
