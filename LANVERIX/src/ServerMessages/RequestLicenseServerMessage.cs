/*
 * Implements the license request: the server-side message reads session, group and product ids,
 * and FormatReply turns the handler's result into a "request_license_reply". A success needs both
 * the checkout and its product, so the handler must pass a CheckOutTag; the reply then carries the
 * checkout's ids, its expiry in invariant-culture form and the product pass code as Base64. The
 * client-side reply parses those same keys back into typed values.
 */
using System;
using Jalnerel.General.Data;
using LANVERIX.Models;
using System.Globalization;

namespace LANVERIX.ServerMessages
{
	#region Server-side Base Classes
	/// <summary>
	/// Requests the server to grant the user a license
	/// </summary>
	public class RequestLicenseServerMessage : ServerMessageFromClient
	{
		public const string MessageString = "request_license";

		public Guid SessionId { get; private set; }
		public Guid GroupId { get; private set; }
		public Guid ProductId { get; private set; }

		public RequestLicenseServerMessage(string addr) : base(addr)
		{ }

		public override void Parse (SemicolonKeyValueReader values)
		{
			base.Parse (values);

			Required (values, "sessionid", "groupid", "productid");

			this.SessionId = Guid.Parse (values ["sessionid"]);
			this.GroupId = Guid.Parse (values ["groupid"]);
			this.ProductId = Guid.Parse (values ["productid"]);
		}

		public override string FormatReply (object cbResult)
		{
			// A bare CheckOut is rejected with an exception rather than reported as an error
			// result, because it carries no pass code.
			if (cbResult is CheckOut) {
				throw new ArgumentException ("FormatReply has been provided a CheckOut object. CheckOutTag object is required", "cbResult");
			}

			if (cbResult is CheckOutTag) {
				CheckOutTag tag = (CheckOutTag)cbResult;
				// Both sides use InvariantCulture for validto, so the date text written here
				// parses the same way on the client whatever either machine's locale.
				return ServerMessageFromClient.Create ("request_license_reply",
					new ServerMessageValue ("is_success", "true"),
					new ServerMessageValue ("checkoutid", tag.CheckOut.Id.ToString()),
					new ServerMessageValue ("groupid", tag.CheckOut.GroupId.ToString()),
					new ServerMessageValue ("productkeyid", tag.CheckOut.ProductKeyId.ToString()),
					new ServerMessageValue ("productid", tag.CheckOut.ProductId.ToString()),
					new ServerMessageValue ("validto", tag.CheckOut.ValidTo.ToString(CultureInfo.InvariantCulture)),
					new ServerMessageValue ("passcode", ServerMessageFromClient.Escaper.Escape(Convert.ToBase64String(tag.Product.PassCode)))
				);
			} else {
				// Any other result is reported as a failure using its ToString text, escaped so a
				// ';' in it stays inside the value.
				return ServerMessageFromClient.Create ("request_license_reply",
					new ServerMessageValue ("is_success", "false"),
					new ServerMessageValue ("error", ServerMessageFromClient.Escaper.Escape(cbResult.ToString ()))
				);
			}
		}
	}
	#endregion


	#region Client-side Base Classes
	public class RequestLicenseServerMessageReply : BaseServerMessage
	{
		public const string ReplyString = "request_license_reply";

		public bool IsSuccess { get; set; }
		public string Error { get; set; }
		public Guid CheckOutId { get; set; }
		public Guid GroupId { get; set; }
		public Guid ProductId { get; set; }
		public Guid ProductKeyId { get; set; }
		public DateTime ValidTo { get; set; }
		public byte[] PassCode { get; set; }

		public override void Parse(SemicolonKeyValueReader values)
		{
			base.Parse (values);

			Required (values, "is_success");
			IsSuccess = bool.Parse (values ["is_success"]);
			// On success all six keys must be present before any is parsed; the Base64 pass code
			// decodes back to the original bytes.
			if (IsSuccess) {
				Required (values, "checkoutid", "groupid", "productkeyid", "productid", "validto", "passcode");

				this.CheckOutId = Guid.Parse(values["checkoutid"]);
				this.GroupId = Guid.Parse(values["groupid"]);
				this.ProductKeyId = Guid.Parse(values["productkeyid"]);
				this.ProductId = Guid.Parse(values["productid"]);
				this.ValidTo = DateTime.Parse(values["validto"], CultureInfo.InvariantCulture);
				this.PassCode = Convert.FromBase64String(values["passcode"]);
			} else {
				Required (values, "error");
				Error = values ["error"];
			}
		}
	}
	#endregion
}
