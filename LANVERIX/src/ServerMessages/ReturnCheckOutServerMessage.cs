/*
 * Implements returning a checkout: the server-side message reads the session and checkout ids, and
 * FormatReply reports the returned checkout's id or an error. The client-side reply reads
 * is_success and then either checkoutid or error.
 */
using System;
using Jalnerel.General.Data;
using LANVERIX.Models;

namespace LANVERIX.ServerMessages
{
	#region Server Side Base Classes
	/// <summary>
	/// Requests the server to return a CheckOut
	/// </summary>
	public class ReturnCheckOutServerMessage : ServerMessageFromClient
	{
		public const string MessageString = "return_checkout";

		public Guid SessionId { get; set; }
		public Guid CheckOutId { get; set; }

		public ReturnCheckOutServerMessage(string addr) : base(addr)
		{ }

		/// <summary>
		/// Both ids are required; a missing or malformed id throws, which
		/// ServerMessageFactory.CreateMessage logs before returning null.
		/// </summary>
		public override void Parse (SemicolonKeyValueReader values)
		{
			base.Parse (values);
			Required (values, "sessionid", "checkoutid");
			this.SessionId = Guid.Parse (values ["sessionid"]);
			this.CheckOutId = Guid.Parse (values ["checkoutid"]);
		}

		/// <summary>
		/// A string result is the error text and a CheckOut result is success; any other type, or
		/// null, reports UnknownError.
		/// </summary>
		public override string FormatReply (object cbResult)
		{
			if (cbResult is string) {
				string error = (string)cbResult;
				return ServerMessageFromClient.Create ("return_checkout_reply",
					new ServerMessageValue ("is_success", "false"),
					new ServerMessageValue ("error", error)
				);
			} else if (cbResult is CheckOut) {
				CheckOut checkOut = (CheckOut)cbResult;
				return ServerMessageFromClient.Create ("return_checkout_reply",
					new ServerMessageValue ("is_success", "true"),
					new ServerMessageValue ("checkoutid", checkOut.Id.ToString())
				);
			} else {
				return ServerMessageFromClient.Create ("return_checkout_reply",
					new ServerMessageValue("is_success", "false"),
					new ServerMessageValue("error", "UnknownError")
				);
			}
		}
	}
	#endregion

	#region Client Side Base Classes
	public class ReturnCheckOutServerMessageReply : BaseServerMessage
	{
		public const string ReplyString = "return_checkout_reply";

		public bool IsSuccess { get; set; }
		public string Error { get; set; }
		public Guid CheckOutId { get; set; }

		public override void Parse(SemicolonKeyValueReader values)
		{
			base.Parse (values);

			Required (values, "is_success");
			IsSuccess = bool.Parse (values ["is_success"]);

			// Only the field matching the outcome is set; on failure CheckOutId remains Guid.Empty
			// and on success Error stays null.
			if (IsSuccess) {
				Required (values, "checkoutid");
				this.CheckOutId = Guid.Parse (values ["checkoutid"]);
			} else {
				Required (values, "error");
				this.Error = values ["error"];
			}
		}
	}
	#endregion
}
