/*
 * Defines the close-session exchange: the server-side request parses a session id from the
 * client's message, and FormatReply turns the handler's result into "close_session_reply" text.
 * The client-side reply class parses that text back, reading the session id on success or the
 * unescaped error otherwise. The key names written by FormatReply and read by the reply's Parse
 * must stay in step.
 */
using System;
using Jalnerel.General.Data;
using LANVERIX.Models;


namespace LANVERIX.ServerMessages
{
	#region Server Side Base Classes
	/// <summary>
	/// Requests the server to close the user's session.
	/// </summary>
	public class CloseSessionServerMessage : ServerMessageFromClient
	{
		public const string MessageString = "close_session";
		public Guid SessionId { get; set; }

		public CloseSessionServerMessage(string addr) : base(addr)
		{ }

		/// <summary>
		/// Version is read first by the base; a missing or malformed sessionid throws, which the
		/// factory catches and turns into a null message.
		/// </summary>
		public override void Parse (SemicolonKeyValueReader values)
		{
			base.Parse (values);
			Required (values, "sessionid");
			this.SessionId = Guid.Parse (values ["sessionid"]);
		}

		/// <summary>
		/// Chooses the reply by the result's runtime type: true reports success with Guid.Empty as
		/// session id, false reports UnknownError, and any type other than string, bool or Session
		/// also yields UnknownError.
		/// </summary>
		public override string FormatReply (object cbResult)
		{
			if (cbResult is string) {
				// The error text is escaped, so a ';' in it stays inside the value.
				string error = (string)cbResult;
				return ServerMessageFromClient.Create ("close_session_reply",
					new ServerMessageValue ("is_success", "false"),
					new ServerMessageValue ("error", ServerMessageFromClient.Escaper.Escape(error))
				);
			} else if (cbResult is bool) {
				bool b = (bool)cbResult;
				if (!b) {
					return ServerMessageFromClient.Create ("close_session_reply",
						new ServerMessageValue ("is_success", "false"),
						new ServerMessageValue ("error", "UnknownError")
					);
				} else {
					return ServerMessageFromClient.Create ("close_session_reply",
						new ServerMessageValue ("is_success", "true"),
						new ServerMessageValue ("sessionid", Guid.Empty.ToString())
					);
				}
			} else if (cbResult is Session)
			{
				Session session = (Session)cbResult;
				return ServerMessageFromClient.Create ("close_session_reply",
					new ServerMessageValue ("is_success", "true"),
					new ServerMessageValue ("sessionid", session.Id.ToString())
				);
			} else
			{
				return ServerMessageFromClient.Create ("close_session_reply",
					new ServerMessageValue("is_success", "false"),
					new ServerMessageValue("error", "UnknownError")
				);
			}
		}
	}
	#endregion


	#region Client Side Base Classes
	public class CloseSessionServerMessageReply : BaseServerMessage
	{
		public const string ReplyString = "close_session_reply";

		public bool IsSuccess { get; set; }
		public string Error { get; set; }
		public Guid SessionId { get; set; }

		public override void Parse(SemicolonKeyValueReader values)
		{
			base.Parse (values);

			Required (values, "is_success");
			IsSuccess = bool.Parse (values ["is_success"]);

			// Only one of SessionId or Error is filled; the other keeps its default.
			if (IsSuccess) {
				Required (values, "sessionid");
				this.SessionId = Guid.Parse (values ["sessionid"]);
			} else {
				Required (values, "error");
				this.Error = BaseServerMessage.Escaper.Unescape(values ["error"]);
			}
		}
	}
	#endregion
}
