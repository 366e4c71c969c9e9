/*
 * Implements the group-listing exchange: the server-side message reads the session id, and
 * FormatReply flattens an array of groups into numbered keys. The client-side reply rebuilds the
 * list from those keys. For two groups the reply carries group_count=2, then group0_name,
 * group0_desc, group0_id, group1_name, group1_desc, group1_id, with names and descriptions escaped
 * so a ';' cannot split a value.
 */
using System;
using System.Collections.Generic;
using Jalnerel.General.Data;
using LANVERIX.Models;
using System.Linq;

namespace LANVERIX.ServerMessages
{
	#region Server-Side Base Classes
	public class GetGroupsServerMessage : ServerMessageFromClient
	{
		/// <summary>
		/// Get the Groups that the user is a part of
		/// </summary>
		public const string MessageString = "get_groups";
		public Guid SessionId { get; set; }

		public GetGroupsServerMessage (string addr) : base (addr)
		{ }

		public override string FormatReply (object cbResult)
		{
			// The result must be a Group array; the cast throws for any other type, and an empty
			// array gives group_count=0 and no group keys.
			Group[] groups = (Group[])cbResult;
			var values = new List<ServerMessageValue> ();

			values.Add (new ServerMessageValue ("group_count", groups.Length));
			for (int i = 0; i < groups.Length; i++) {
				values.Add(new ServerMessageValue(string.Format("group{0}_name", i), ServerMessageFromClient.Escaper.Escape(groups[i].Name)));
				values.Add(new ServerMessageValue(string.Format("group{0}_desc", i), ServerMessageFromClient.Escaper.Escape(groups[i].Description)));
				values.Add(new ServerMessageValue(string.Format("group{0}_id", i), groups[i].Id));
			}

			return ServerMessageFromClient.Create ("get_groups_reply", values.ToArray());
		}

		public override void Parse(SemicolonKeyValueReader values)
		{
			base.Parse (values);

			this.SessionId = Guid.Parse (values ["sessionid"]);
		}
	}
	#endregion


	#region Client-Side Base Classes
	public class GetGroupsServerMessageReply : BaseServerMessage
	{
		public const string ReplyString = "get_groups_reply";

		public IReadOnlyList<Group> Groups { get; private set; }

		public override void Parse(SemicolonKeyValueReader values)
		{
			base.Parse (values);

			Required (values, "group_count");
			int cnt = int.Parse (values ["group_count"]);

			// All indexed name and id keys are checked before any group is built, so a missing one
			// fails the whole parse rather than yielding a partial list.
			for (int i = 0; i < cnt; i++) {
				Required (values, 
					string.Format("group{0}_name", i),
					string.Format("group{0}_id", i)
				);
			}

			var tmp = new List<Group> ();
			for (int i = 0; i < cnt; i++) {
				var g = new Group {
					Name = BaseServerMessage.Escaper.Unescape(values[string.Format("group{0}_name", i)]),
					Description = BaseServerMessage.Escaper.Unescape(values[string.Format("group{0}_desc", i)]),
					Id = Guid.Parse(values[string.Format("group{0}_id", i)])
				};
				tmp.Add (g);
			}
			Groups = tmp;
		}
	}
	#endregion
}
