using System;
using Jalnerel.General.Data;
using LANVERIX.Models;
using System.Text;
using Jalnerel.General.Text;

namespace LANVERIX.ServerMessages
{
	#region Server-side Base Classes
	// These messages have two phases. First, messages arrive from a client. Later, they are passed through to the server.
	// Instances of these classes must therefore be able to stand in for the original object and provide "FormatReply" to
	// create a response to the client.
	public abstract class ServerMessageFromClient : BaseServerMessage
	{
		/// <summary>
		/// Address of the client the message came from, kept so the reply can be routed back.
		/// </summary>
		public string Addr { get; private set; }

		public ServerMessageFromClient(string addr)
		{
			this.Addr = addr;
		}

		/// <summary>
		/// Builds "name:msg_version=1;key=value;..." for example
		/// "get_groups_reply:msg_version=1;group_count=0;". Values are not escaped here, so callers
		/// escape any text that may hold ';'.
		/// </summary>
		protected static string Create (string messageName, params ServerMessageValue[] values)
		{
			var sb = new StringBuilder ();
			sb.Append (string.Format ("{0}:msg_version={1};", messageName, BaseServerMessage.CurrentFormatVersion));

			foreach (var item in values) {
				// A null value becomes an empty string, so the key is still present for the
				// reader's Required checks.
				var val = item.Value == null ? "" : item.Value.ToString ();
				sb.Append (string.Format ("{0}={1};", item.Name, val));
			}

			return sb.ToString ();
		}

		/// <summary>
		/// cbResult is whatever the server callback produced; each message decides which types mean
		/// success.
		/// </summary>
		public abstract string FormatReply (object cbResult);
	}
	#endregion


	#region Request Session Message
	public class RequestSessionServerMessage : ServerMessageFromClient
	{
		public const string MessageString = "request_session";
		public byte[] Riid { get; set; }

		public RequestSessionServerMessage(string addr) : base(addr)
		{ }

		public override string FormatReply (object cbResult)
		{
			// cbResult must be a Session; any other type throws an invalid cast.
			Session session = (Session)cbResult;
			return ServerMessageFromClient.Create ("request_session_reply",
				new ServerMessageValue ("sessionid", session.Id)
			);
		}

		public override void Parse(SemicolonKeyValueReader values)
		{
			base.Parse (values);

			Required (values, "riid");
			this.Riid = Convert.FromBase64String (values ["riid"]);
		}
	}
	#endregion
}
