/*
 * Maps message names to the classes that parse them and builds instances from raw message text.
 * The constructor registers each request and reply class by reading its MessageString or
 * ReplyString constant through reflection; CreateMessage and CreateReply then split the text at
 * the first ':', look the name up, construct the class and let it parse the remaining key=value
 * pairs. For "get_groups:msg_version=1;sessionid=..." the name "get_groups" selects
 * GetGroupsServerMessage. Unrecognised, malformed or unparsable text yields null rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnerel.General.Text;
using System.Reflection;
using Jalnerel.General.Data;

namespace LANVERIX.ServerMessages
{
	#region Server-Side Classes
	public class ServerMessageFactory
	{
		Dictionary<string, Type> factoryMessageMap = new Dictionary<string, Type> ();
		Dictionary<string, Type> factoryReplyMap = new Dictionary<string, Type> ();

		public ServerMessageFactory()
		{
			// Requests from clients
			RegisterMessageType (typeof(RequestSessionServerMessage));
			RegisterMessageType (typeof(GetGroupsServerMessage));
			RegisterMessageType (typeof(RequestLicenseServerMessage));
			RegisterMessageType (typeof(ReturnCheckOutServerMessage));
			RegisterMessageType (typeof(RenewCheckOutServerMessage));
			RegisterMessageType (typeof(CloseSessionServerMessage));

			// Server Replies
			RegisterReplyType (typeof(RequestSessionServerMessageReply));
			RegisterReplyType (typeof(GetGroupsServerMessageReply));
			RegisterReplyType (typeof(RequestLicenseServerMessageReply));
			RegisterReplyType (typeof(ReturnCheckOutServerMessageReply));
			RegisterReplyType (typeof(RenewCheckOutServerMessageReply));
			RegisterReplyType (typeof(CloseSessionServerMessageReply));
		}

		/// <summary>
		/// The type must declare a public const MessageString; Dictionary.Add throws if two types
		/// register the same name, so names must be unique.
		/// </summary>
		void RegisterMessageType(Type type)
		{
			var fi = type.GetField ("MessageString");
			if (fi == null || !fi.IsLiteral) {
				throw new Exception(string.Format("MessageString field not found on type {0}", type.Name));
			}

			string msg = (string)fi.GetValue (null);
			factoryMessageMap.Add (msg, type);
		}

		void RegisterReplyType(Type type)
		{
			var fi = type.GetField ("ReplyString");
			if (fi == null || !fi.IsLiteral) {
				throw new Exception(string.Format("ReplyString field not found on type {0}", type.Name));
			}

			string msg = (string)fi.GetValue (null);
			factoryReplyMap.Add (msg, type);
		}

		public ServerMessageFromClient CreateMessage(string messageText, string addr)
		{
			if (string.IsNullOrEmpty (messageText))
				return null;

			string key;
			SemicolonKeyValueReader values;
			if (!BaseServerMessage.SplitMessage (messageText, out key, out values))
				return null;

			if (!factoryMessageMap.ContainsKey (key))
				return null;

			// Request classes are built through a constructor taking the sender address string,
			// which the message keeps as Addr.
			var ctor = factoryMessageMap [key].GetConstructor(new[] { typeof(string) });
			if (ctor == null)
				return null;

			var msg = ctor.Invoke(new object[] { addr }) as ServerMessageFromClient;
			// Parse exceptions, such as a missing key or a malformed Guid, are logged through
			// LoggingContext.Current and turned into a null result.
			try {
				msg.Parse (values);
			} catch (Exception e) {
				LoggingContext.Current.Error ("Failed to parse message in ServerMessageFromClient.Parse: " + e.Message);
				return null;
			}
			return msg;
		}

		public BaseServerMessage CreateReply(string messageText)
		{
			string key;
			SemicolonKeyValueReader values;
			if (!BaseServerMessage.SplitMessage (messageText, out key, out values))
				return null;

			if (!factoryReplyMap.ContainsKey (key))
				return null;

			// Reply classes need a public parameterless constructor; they carry no address.
			var ctor = factoryReplyMap [key].GetConstructor (Type.EmptyTypes);
			if (ctor == null)
				return null;

			var msg = ctor.Invoke(new object[] { }) as BaseServerMessage;
			try {
				msg.Parse (values);
			} catch (Exception e) {
				LoggingContext.Current.Error ("Failed to parse message in BaseServerMessage.Parse: " + e.Message);
				return null;
			}
			return msg;
		}
	}
	#endregion
}
