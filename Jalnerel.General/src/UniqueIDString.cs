/*
 * Makes 32-character hex identifiers from a new Guid with its hyphens removed, optionally after a
 * prefix.
 */
using System;

namespace Jalnerel.General {
	public static class UniqueIDString {
		public static string Make() {
			return Guid.NewGuid().ToString().Replace("-", "");
		}

		public static string Make(string prepend) {
			return prepend + UniqueIDString.Make();
		}
	}
}
