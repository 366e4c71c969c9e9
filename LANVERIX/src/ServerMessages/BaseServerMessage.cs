using System;
using Jalnerel.General.Data;
using Jalnerel.General.Text;
using System.Runtime.Serialization;

namespace LANVERIX.ServerMessages
{
	[DataContract]
	public class BaseServerMessage
	{
		public const int CurrentFormatVersion = 1;

		[DataMember]
		public int Version { get; private set; }

		public static Escaper Escaper { get; private set; }

		static BaseServerMessage()
		{
			// ';' separates key=value pairs, so it is written as \s, which holds no ';'.
			Escaper = new Escaper (new EscapeChar[] { new EscapeChar (';', 's') }, true);
		}

		/// <summary>
		/// Every message must carry msg_version; overrides call this first so a message without it
		/// is rejected.
		/// </summary>
		public virtual void Parse (SemicolonKeyValueReader values)
		{
			Required (values, "msg_version");
			this.Version = int.Parse (values["msg_version"]);
		}

		/// <summary>
		/// Throws on the first missing key, naming it, so factories can log and drop the message.
		/// </summary>
		protected void Required (SemicolonKeyValueReader values, params string[] paramNames)
		{
			foreach (var p in paramNames) {
				if (!values.ContainsKey (p))
					throw new Exception(string.Format("Required parameter \"{0}\" missing from server message", p));
			}
		}

		/// <summary>
		/// Splits an incoming Message into its name and its body.
		/// </summary>
		/// <param name="messageText">Message text.</param>
		/// <param name="messageName">Name of the message.</param>
		/// <param name="kvpValues">Message values/body.</param>
		public static bool SplitMessage (string messageText, out string messageName, out SemicolonKeyValueReader kvpValues)
		{
			messageName = null;
			kvpValues = null;

			if (string.IsNullOrEmpty (messageText))
				return false;

			// Splits at the first ':' only, so colons in the body, such as in a time value, stay
			// in the values.
			string[] parts = messageText.Split(new[] { ':' }, 2);

			// Text with no ':' has no body and is rejected.
			if (parts.Length != 2)
				return false;

			messageName = parts [0];
			kvpValues = new SemicolonKeyValueReader (parts [1]);
			return true;
		}
	}
}
