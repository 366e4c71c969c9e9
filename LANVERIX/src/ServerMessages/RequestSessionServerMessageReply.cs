/*
 * Client-side parser for the session reply: after the version check it requires sessionid and
 * reads it as a Guid.
 */
using System;
using Jalnerel.General.Data;

namespace LANVERIX.ServerMessages
{
	public class RequestSessionServerMessageReply : BaseServerMessage
	{
		public const string ReplyString = "request_session_reply";
		public Guid SessionId { get; set; }

		public override void Parse(SemicolonKeyValueReader values)
		{
			base.Parse (values);
			Required (values, "sessionid");

			this.SessionId = Guid.Parse (values ["sessionid"]);
		}
	}
}
