/*
 * Accepts TCP connections and, for each one, reads a single line, hands it with the remote address
 * to a handler, writes back any reply the handler set, then closes the connection. Listen starts a
 * long-running accept loop that starts a task per client. Stop cancels the loop's token and stops
 * the listener, which also unblocks a pending accept. The handler runs through a
 * SynchronizationContext when one is held, otherwise on the client's task thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Jalnerel.Web.Server
{
    public delegate void MessagePumpHandler(MessagePumpMessage message);

    /// <summary>
    /// Carries one received line and the sender's address to the handler, which answers by
    /// assigning Reply.
    /// </summary>
    public class MessagePumpMessage
    {
        private string reply;
        public string Message { get; private set; }
        public string Addr { get; private set; }
        public bool IsReplySet { get; private set; }

        public MessagePumpMessage(string addr, string message)
        {
            this.Addr = addr;
            this.Message = message;
        }

        /// <summary>
        /// Assigning marks IsReplySet even for null, while HandleClient writes a reply only when
        /// the value is non-null.
        /// </summary>
        public string Reply
        {
            get
            {
                return reply;
            }
            set
            {
                reply = value;
                IsReplySet = true;
            }
        }
    }

    public class TcpMessagePump
    {
        private TcpListener listener = null;
        private SynchronizationContext syncCtx = null;
        private MessagePumpHandler handler = null;
        private CancellationTokenSource cts = null;
        public bool IsListening { get; private set; }

        public Action<TcpMessagePump> StartedListening { get; set; }

        public Action<TcpMessagePump> StoppedListening { get; set; }

        /// <summary>
        /// Captures the calling thread's SynchronizationContext at construction, so a pump built on
        /// a thread with a context runs handlers there; without one the context is null and
        /// handlers run on pool threads.
        /// </summary>
        public TcpMessagePump(MessagePumpHandler handler, int port) : this(SynchronizationContext.Current, handler, port)
        {
        }

        public TcpMessagePump(MessagePumpHandler handler, IPAddress ipAddress, int port) : this(SynchronizationContext.Current, handler, ipAddress, port)
        {
        }

        public TcpMessagePump(MessagePumpHandler handler, TcpListener listener) : this(SynchronizationContext.Current, handler, listener)
        {
        }

        Object lockObject = new Object();

        /// <summary>
        /// IPAddress.Any binds every local interface; the listener is only created here and is
        /// started by Listen.
        /// </summary>
        public TcpMessagePump(SynchronizationContext syncCtx, MessagePumpHandler handler, int port)
        {
            this.CreateListener(IPAddress.Any, port);
            this.syncCtx = syncCtx;
            this.handler = handler;
        }

        public TcpMessagePump(SynchronizationContext syncCtx, MessagePumpHandler handler, IPAddress ipAddress, int port)
        {
            this.CreateListener(ipAddress, port);
            this.syncCtx = syncCtx;
            this.handler = handler;
        }

        public TcpMessagePump(SynchronizationContext syncCtx, MessagePumpHandler handler, TcpListener listener)
        {
            this.listener = listener;
            this.syncCtx = syncCtx;
            this.handler = handler;
        }

        private void CreateListener(IPAddress ipAddress, int port)
        {
            this.listener = new TcpListener(ipAddress, port);
        }

        public Task Listen()
        {
            lock (lockObject)
            {
                if (IsListening)
                {
                    // A second call while listening returns null rather than a task, so callers
                    // must check before awaiting.
                    return null;
                }
                else
                {
                    IsListening = true;
                    this.listener.Start();
                    // Set under the lock, so a Stop that sees IsListening cancels this token.
                    this.cts = new CancellationTokenSource();
                }
            }
            // The token is passed as the state argument, not as a cancellation token, so the task
            // always starts and the loop polls the token between accepts.
            return Task.Factory.StartNew(this.MessagePump, this.cts.Token, TaskCreationOptions.LongRunning);
        }

        void MessagePump(object data)
        {
            CancellationToken cancellationToken = (CancellationToken)data;
            int failureCount = 0;
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Blocks until a client connects; the listener.Stop call in Stop makes it
                    // throw, and the token check then ends the loop.
                    TcpClient newClient = listener.AcceptTcpClient();
                    Task.Factory.StartNew(this.HandleClient, newClient);
                    failureCount = 0;
                }
                catch
                {
                    // Counts consecutive failures; a successful accept resets it, so 100 failures
                    // in a row make the pump stop itself.
                    failureCount++;
                }
                if (failureCount >= 100)
                {
                    try
                    {
                        // Stop takes the same lock and does nothing if already stopped; errors are
                        // swallowed because the loop returns either way.
                        Stop();
                    }
                    catch
                    { }
                    return;
                }
            }
        }

        void HandleClient(object data)
        {
            TcpClient client = data as TcpClient;
            if (client == null)
            {
                return;
            }
            string addr = client.Client.RemoteEndPoint.ToString();
            try
            {
                using (NetworkStream stream = client.GetStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        using (StreamWriter writer = new StreamWriter(stream))
                        {
                            // Only the first line is read, so each connection carries one message;
                            // if the client closes without sending, ReadLine gives null and that
                            // null still reaches the handler.
                            string message = reader.ReadLine();
                            MessagePumpMessage m = new MessagePumpMessage(addr, message);
                            if (syncCtx != null)
                            {
                                // Send runs the handler on the context and waits for it, which is
                                // why Reply can be read right after.
                                syncCtx.Send(o =>
                                {
                                    this.handler?.Invoke(o as MessagePumpMessage);
                                }, m);
                            }
                            else
                            {
                                this.handler?.Invoke(m);
                            }
                            if (m.Reply != null)
                            {
                                writer.WriteLine(m.Reply);
                                writer.Flush();
                            }
                        }
                    }
                }
            }
            finally
            {
                client?.Close();
            }
        }

        public void Stop()
        {
            lock (lockObject)
            {
                if (IsListening)
                {
                    // Cancelling before stopping the listener means the accept that throws is
                    // followed by a loop check that already sees cancellation.
                    this.cts.Cancel();
                    this.listener.Stop();
                    IsListening = false;
                }
            }
        }
    }
}
