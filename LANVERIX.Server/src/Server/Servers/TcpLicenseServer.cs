/*
 * Answers license requests that arrive over TCP. The message pump hands each raw message to
 * MessageHandler, which has the factory parse it and then picks a responder from a dictionary
 * keyed by the parsed message's runtime type. The responder's result, formatted by the message
 * itself, becomes the reply. Responders read and change sessions, groups, products and check-outs
 * through the shared ILicenseManager. Expected failures return as short error strings, while a
 * failed session check throws and leaves the message without a reply, reported through
 * SkippedMessage.
 */
using LANVERIX.ServerMessages;
using Jalnerel.Web.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using LANVERIX.Models;
using LANVERIX.Server.Service.LicenseManager;

namespace LANVERIX.Server.Servers
{
    public class TcpLicenseServer
    {
        ServerMessageFactory serverMsgFactory = new ServerMessageFactory();

        /// <summary>
        /// Keyed by exact runtime type, so a subclass of a listed message type finds no responder.
        /// </summary>
        Dictionary<Type, ResponderCallback> responderCallbacks;

        TcpMessagePump messagePump;

        private ILicenseManager licenseManager;
        public Action<ServerMessageFromClient> InspectMessage;
        public Action<ServerMessageFromClient, string> SkippedMessage;
        public Action<string> MessageNotHandled;

        /// <summary>
        /// The pump receives the handler here but does not listen until Start is called.
        /// </summary>
        public TcpLicenseServer(int port, ILicenseManager licenseManager)
        {
            this.messagePump = new TcpMessagePump(this.MessageHandler, port);
            this.licenseManager = licenseManager;
            this.CreateCallbacksDictionary();
        }

        private void CreateCallbacksDictionary()
        {
            this.responderCallbacks = new Dictionary<Type, ResponderCallback>
                {
                    { typeof(RequestSessionServerMessage), this.RequestSessionResponder },
                    { typeof(GetGroupsServerMessage), this.GetGroupsResponder },
                    { typeof(RequestLicenseServerMessage), this.RequestLicenseResponder },
                    { typeof(ReturnCheckOutServerMessage), this.ReturnCheckOutResponder},
                    { typeof(RenewCheckOutServerMessage), this.RenewCheckOutResponder },
                    { typeof(CloseSessionServerMessage), this.CloseSessionResponder },
                };
        }

        /// <summary>
        /// A missing session is treated as already closed and answered with true; otherwise the
        /// closed session object is the reply. No validity check is made, so an expired session can
        /// still be closed.
        /// </summary>
        private object CloseSessionResponder(ServerMessageFromClient message)
        {
            CloseSessionServerMessage msg = (CloseSessionServerMessage)message;
            var session = licenseManager.Sessions.FirstOrDefault(x => x.Id == msg.SessionId);
            if (session == null)
            {
                return true;
            }

            licenseManager.CloseSession(session);
            return session;
        }

        /// <summary>
        /// Renewals form a chain: a first renewal is rejected once any renewal exists, and a later
        /// one must name an existing renewal of this check-out as its predecessor. With renewals A
        /// and B recorded, a request with IsFirstRenewal false and PreviousRenewalId B passes,
        /// while one with IsFirstRenewal true gets FirstRenewalSyncError.
        /// </summary>
        private object RenewCheckOutResponder(ServerMessageFromClient message)
        {
            var msg = (RenewCheckOutServerMessage)message;
            this.ValidateSession(msg.SessionId);
            // Matching on both session id and check-out id keeps one session from renewing another
            // session's check-out.
            var checkOut = this.licenseManager.CheckOuts.FirstOrDefault(x => x.SessionId == msg.SessionId && x.Id == msg.CheckOutId);
            if (checkOut == null)
            {
                return "CheckOutNotFound";
            }
            else if (msg.IsFirstRenewal && checkOut.Renews.Count > 0)
            {
                return "FirstRenewalSyncError";
            }
            else if ((!msg.IsFirstRenewal) && (!checkOut.Renews.Any(x => x.Id == msg.PreviousRenewalId)))
            {
                return "FormerCheckOutRenewalNotFound";
            }

            return licenseManager.Renew(checkOut);
        }

        private object ReturnCheckOutResponder(ServerMessageFromClient message)
        {
            var msg = (ReturnCheckOutServerMessage)message;
            this.ValidateSession(msg.SessionId);
            var session = this.licenseManager.Sessions.FirstOrDefault(x => x.Id == msg.SessionId);
            // Same session-and-id match as for renewals; the returned check-out is sent back as
            // the reply.
            var checkOut = this.licenseManager.CheckOuts.FirstOrDefault(x => x.SessionId == msg.SessionId && x.Id == msg.CheckOutId);
            if (session == null)
            {
                return "SessionNotFound";
            }
            else if (checkOut == null)
            {
                return "CheckOutNotFound";
            }

            this.licenseManager.ReturnCheckedOutLicense(checkOut);
            return checkOut;
        }

        /// <summary>
        /// Session, group and product are all looked up first, and the first missing one, in that
        /// order, is named in the reply. A failure inside CheckOutLicense is logged and its message
        /// returned as reply text instead of propagating, so it never shows up as a skipped
        /// message.
        /// </summary>
        private object RequestLicenseResponder(ServerMessageFromClient message)
        {
            var msg = (RequestLicenseServerMessage)message;
            this.ValidateSession(msg.SessionId);
            var session = this.licenseManager.Sessions.FirstOrDefault(x => x.Id == msg.SessionId);
            var group = this.licenseManager.Groups.FirstOrDefault(x => x.Id == msg.GroupId);
            var product = this.licenseManager.Products.FirstOrDefault(x => x.Id == msg.ProductId);
            if (session == null)
            {
                return "SessionNotFound";
            }
            else if (group == null)
            {
                return "GroupNotFound";
            }
            else if (product == null)
            {
                return "ProductNotFound";
            }

            CheckOut checkOut;
            try
            {
                checkOut = this.licenseManager.CheckOutLicense(session, group, product);
            }
            catch (Exception ex)
            {
                LoggingContext.Current.Error("Failed to check out license from license manager: " + ex.Message);
                return ex.Message;
            }

            // The reply pairs the new check-out with its product.
            return new CheckOutTag(checkOut, product);
        }

        private object GetGroupsResponder(ServerMessageFromClient message)
        {
            var msg = (GetGroupsServerMessage)message;
            this.ValidateSession(msg.SessionId);
            // Every group known to the manager is returned, with no filtering by session.
            return this.licenseManager.Groups.ToArray();
        }

        /// <summary>
        /// The only responder without a session check, since this is how a client obtains a
        /// session. It is built from the sender's address and the request's Riid, then registered
        /// with the manager before being returned.
        /// </summary>
        private object RequestSessionResponder(ServerMessageFromClient message)
        {
            var msg = (RequestSessionServerMessage)message;
            var session = Session.Create(message.Addr, msg.Riid, true);
            this.licenseManager.AddSession(session);
            return session;
        }

        /// <summary>
        /// Throws rather than returning a result, so the calling responder stops and MessageHandler
        /// turns the exception into a skipped message with no reply set.
        /// </summary>
        private void ValidateSession(Guid sessionId)
        {
            var session = this.licenseManager.Sessions.FirstOrDefault(session1 =>
            {
                return session1.Id == sessionId
                        && session1.IsValid;
            });

            if (session == null)
            {
                throw new Exception("Session could not be validated");
            }
        }

        public void Start()
        {
            LoggingContext.Current.Info("TcpLicenseServer: Start listening");
            this.messagePump.Listen();
        }

        public void Stop()
        {
            LoggingContext.Current.Info("TcpLicenseServer: Stop listening");
            this.messagePump.Stop();
        }

        /// <summary>
        /// Runs once per message from the pump. A parse exception and a null from the factory both
        /// end in MessageNotHandled with the raw text. An unknown type or a throwing responder ends
        /// in SkippedMessage with a reason. Reply is set only when a responder succeeds.
        /// </summary>
        private void MessageHandler(MessagePumpMessage message)
        {
            LoggingContext.Current.Info("TcpLicenseServer: Message received");
            bool handled = false;
            ServerMessageFromClient resultingMessage = null;
            try
            {
                resultingMessage = this.serverMsgFactory.CreateMessage(message.Message, message.Addr);
            }
            catch (Exception x)
            {
                LoggingContext.Current.Error("Failed to create message: " + x.Message);
                this.MessageNotHandled?.Invoke(message.Message);
                return;
            }
            if (resultingMessage != null)
            {
                var type = resultingMessage.GetType();
                LoggingContext.Current.Info($"Message type: {type}");
                var callback = this.FindResponderCallback(type);
                bool hasErrors = false;
                string errorMessage = "";
                if (callback != null)
                {
                    try
                    {
                        // InspectMessage runs inside the try, so an exception it throws also skips
                        // the message.
                        InspectMessage?.Invoke(resultingMessage);
                        var obj = callback(resultingMessage);
                        message.Reply = resultingMessage.FormatReply(obj);
                        handled = true;
                    }
                    catch (Exception x)
                    {
                        hasErrors = true;
                        errorMessage = x.Message;
                        LoggingContext.Current.Error("Error calling message callback: " + x.Message);
                    }
                }
                if (!handled)
                {
                    this.SkippedMessage?.Invoke(resultingMessage, (hasErrors ? $"An error occured: {errorMessage}" : "No callback found"));
                }
            }
            else
            {
                this.MessageNotHandled?.Invoke(message.Message);
            }
        }

        /// <summary>
        /// Returns null for unlisted types, which MessageHandler reports as "No callback found".
        /// </summary>
        private ResponderCallback FindResponderCallback(Type type)
        {
            return this.responderCallbacks.ContainsKey(type)
                    ? this.responderCallbacks[type]
                    : null;
        }
    }
}
