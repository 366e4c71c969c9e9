/*
 * Implements checkout renewal: the server-side message reads the session, the checkout and whether
 * this is the first renewal, and FormatReply reports either the new renewal id or an error. The
 * client-side reply parses is_success and then reads exactly one of renewal_id or error.
 */
using System;
using Jalnerel.General.Data;
using LANVERIX.Models;

namespace LANVERIX.ServerMessages
{
	#region Server Side Base Classes
	/// <summary>
	/// Requests the server to renew a CheckOut
	/// </summary>
	public class RenewCheckOutServerMessage : ServerMessageFromClient
	{
		public const string MessageString = "checkout_renew";

		public Guid SessionId { get; set; }
		public Guid CheckOutId { get; set; }
		public bool IsFirstRenewal { get; set; }
		public Guid PreviousRenewalId { get; set; }

		public RenewCheckOutServerMessage(string addr) : base(addr)
		{ }

		public override void Parse (SemicolonKeyValueReader values)
		{
			base.Parse (values);
			Required (values, "sessionid", "checkoutid", "isfirst");
			this.SessionId = Guid.Parse (values ["sessionid"]);
			this.CheckOutId = Guid.Parse (values ["checkoutid"]);
			this.IsFirstRenewal = bool.Parse (values ["isfirst"]);

			// Renewals after the first must name the previous renewal id; on a first renewal
			// PreviousRenewalId stays Guid.Empty.
			if (!this.IsFirstRenewal) {
				Required (values, "prev_renewalid");
				this.PreviousRenewalId = Guid.Parse (values ["prev_renewalid"]);
			}
		}

		/// <summary>
		/// A string result is taken as the error text and a CheckOutRenewal as success; anything
		/// else, including null, reports UnknownError.
		/// </summary>
		public override string FormatReply (object cbResult)
		{
			if (cbResult is string) {
				string error = (string)cbResult;
				return ServerMessageFromClient.Create ("checkout_renew_reply",
					new ServerMessageValue ("is_success", "false"),
					new ServerMessageValue ("error", error)
				);
			} else if (cbResult is CheckOutRenewal) {
				CheckOutRenewal renew = (CheckOutRenewal)cbResult;
				return ServerMessageFromClient.Create ("checkout_renew_reply",
					new ServerMessageValue ("is_success", "true"),
					new ServerMessageValue ("renewal_id", renew.Id)
				);
			} else {
				return ServerMessageFromClient.Create ("checkout_renew_reply",
					new ServerMessageValue("is_success", "false"),
					new ServerMessageValue("error", "UnknownError")
				);
			}
		}
	}
	#endregion

	#region Client Side Base Classes

	public class RenewCheckOutServerMessageReply : BaseServerMessage
	{
		public const string ReplyString = "checkout_renew_reply";

		public bool IsSuccess { get; set; }
		public string Error { get; set;}
		public Guid RenewalId { get; set; }

		public override void Parse(SemicolonKeyValueReader values)
		{
			base.Parse (values);
			Required (values, "is_success");
			IsSuccess = bool.Parse (values ["is_success"]);

			// Success and failure replies carry different keys, so the required key is chosen from
			// is_success, and only the matching property is set.
			if (IsSuccess) {
				Required (values, "renewal_id");
				this.RenewalId = Guid.Parse (values ["renewal_id"]);
			} else {
				Required (values, "error");
				this.Error = values ["error"];
			}
		}
	}
	#endregion
}
