/*
 * Wraps a command-line token list and answers lookups by exact token: a flag is present if its
 * name appears anywhere, and a value is the token right after the first occurrence of its name.
 * With filterSwitches on, a following token that starts with '-' or '/' does not count as a value;
 * the plain ReadString, ReadInt and TryReadValue skip that check.
 */
using System;
using System.Collections.Generic;

namespace Jalnerel.General.Sys {
	public class ArgumentNotFoundException : Exception {
		public string ArgName { get; private set; }

		public ArgumentNotFoundException(string argName)
			: base(string.Format("Argument \"{0}\" not found", argName)) {
			this.ArgName = argName;
		}
	}

	public class Arguments {
		/// <summary>
		/// Keeps its own copy of the tokens, so later changes to the source sequence do not affect
		/// lookups.
		/// </summary>
		List<string> args = new List<string>();
		public Arguments(IEnumerable<string> args) {
			foreach (string arg in args) {
				this.args.Add(arg);
			}
		}
		public bool IsEmpty {
			get {
				return args.Count == 0;
			}
		}

		public IReadOnlyList<string> List {
			get {
				return args;
			}
		}

		public bool ContainsValue(string argname, bool filterSwitches) {
			// List.IndexOf compares ordinally and finds only the first occurrence, so a repeated
			// name always reads its first value.
			int argindex = args.IndexOf(argname);
			if (argindex == -1) {
				return false;
			}
			if (argindex == args.Count - 1) {
				return false;
			}
			if (filterSwitches) {
				string val = args[argindex + 1];
				if (val.StartsWith("-") || val.StartsWith("/")) {
					return false;
				}
			}
			return true;
		}

		public bool ContainsValue(string argname) {
			return ContainsValue(argname, true);
		}

		public bool ContainsFlag(string argname) {
			int argindex = args.IndexOf(argname);
			return argindex != -1;
		}

		/// <summary>
		/// Example: for "-n -5", ReadString("-n") returns "-5" because filtering is off here, while
		/// ReadString("-n", "0") returns "0".
		/// </summary>
		public string ReadString(string argname) {
			bool b = ContainsValue(argname, false);
			if (!b) {
				throw new ArgumentNotFoundException(argname);
			}
			int argindex = args.IndexOf(argname);
			return args[argindex + 1];
		}

		public int ReadInt(string argname) {
			string s = ReadString(argname);
			// int.Parse throws FormatException or OverflowException on non-numeric or out-of-range
			// text.
			return int.Parse(s);
		}

		public int ReadInt(string argname, int defaultVal) {
			int val;
			// Non-numeric or out-of-range text falls back to defaultVal instead of throwing.
			if (ContainsValue(argname, false) && int.TryParse(ReadString(argname), out val)) {
				return val;
			}
			return defaultVal;
		}

		public string ReadValueOrEmptyString(string argname) {
			if (ContainsValue(argname)) {
				return ReadString(argname);
			}
			return "";
		}

		public bool TryReadValue(string argname, out string value) {
			value = "";
			bool b = ContainsValue(argname, false);
			if (b) {
				value = ReadString(argname);
			}
			return b;
		}

		public bool ContainsAllValues(IEnumerable<string> argnames) {
			foreach (string argname in argnames) {
				if (!this.ContainsValue(argname)) {
					return false;
				}
			}
			return true;
		}
		public bool ContainsAllValues(params string[] argnames) {
			return ContainsAllValues((IEnumerable<string>)argnames);
		}

		public bool ContainsAnyValues(IEnumerable<string> argnames) {
			foreach (string argname in argnames) {
				if (ContainsValue(argname)) {
					return true;
				}
			}
			return false;
		}

		public bool ContainsAllFlags(IEnumerable<string> argnames) {
			foreach (string argname in argnames) {
				if (!ContainsFlag(argname)) {
					return false;
				}
			}
			return true;
		}

		public bool ContainsAnyFlags(IEnumerable<string> argnames) {
			foreach (string argname in argnames) {
				if (ContainsFlag(argname)) {
					return true;
				}
			}
			return false;
		}

		public bool ReadBool(string argname) {
			string val = ReadString(argname);
			// Anything other than yes or true in any case, or exactly "1", reads as false,
			// including "on".
			return val.Equals("YES", StringComparison.OrdinalIgnoreCase) ||
				val.Equals("TRUE", StringComparison.OrdinalIgnoreCase) ||
				val.Equals("1");
		}

		public string ReadString(string argname, string fallback) {
			if (ContainsValue(argname)) {
				return ReadString(argname);
			}
			return fallback;
		}
	}
}
