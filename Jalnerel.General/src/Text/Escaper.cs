/*
 * Converts between raw text and backslash escapes defined by EscapeChar pairs: Escape writes a
 * backslash plus Replacement for each Char found in the table, and Unescape maps a backslash plus
 * Replacement back to Char. By default backslash, newline and carriage return are escaped.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace Jalnerel.General.Text {
	/// <summary>
	/// Compares only Char, so Union in the Escaper constructor treats entries with the same Char as
	/// duplicates whatever their Replacement.
	/// </summary>
	internal class EscapeCharEqualityComparer : IEqualityComparer<EscapeChar> {

		public bool Equals(EscapeChar x, EscapeChar y) {
			return x.Char.Equals(y.Char);
		}

		public int GetHashCode(EscapeChar obj) {
			return obj.Char.GetHashCode();
		}
	}

	public struct EscapeChar {
		public char Char { get; set; }
		public char Replacement { get; set; }

		public EscapeChar(char c) {
			this.Char = c;
			this.Replacement = c;
		}

		public EscapeChar(char c, char replacement) {
			this.Char = c;
			this.Replacement = replacement;
		}
	}

	public class Escaper
	{
		EscapeChar[] escapeChars = new[] {
			new EscapeChar('\\', '\\'),
			new EscapeChar('\n', 'n'),
			new EscapeChar('\r', 'r')
		};
		public Escaper()
		{
		}

		public Escaper(IEnumerable<EscapeChar> chars) {
			escapeChars = chars.ToArray();
		}

		public Escaper(IEnumerable<EscapeChar> chars, bool includeDefault) {
			if (includeDefault) {
				// Union keeps the first entry per Char, so caller-supplied entries override a
				// default with the same Char.
				escapeChars = chars.Union(escapeChars, new EscapeCharEqualityComparer()).ToArray();
			} else {
				escapeChars = chars.ToArray();
			}
		}

		public string Escape(string s) {
			if (s == null) {
				return null;
			}
			StringBuilder sb = new StringBuilder();
			foreach (char c in s) {
				EscapeChar? ec = GetEscapeChar(c);
				if (ec == null) {
					sb.Append(c);
					continue;
				}
				// Example: with the defaults, "a\nb" becomes a, backslash, n, b.
				sb.Append('\\').Append(ec.Value.Replacement);
			}

			return sb.ToString();
		}

		public string Unescape(string s) {
			if (s == null) {
				return null;
			}
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\') {
					i++;
					c = s[i];
					EscapeChar? ec = GetUnescapeChar(c);
					if (ec == null) {
						throw new Exception(string.Format("Unsupported escape char: \\{0}", c));
					}
					// If two entries share a Replacement, the first in the table wins, so round
					// trips need distinct replacements.
					sb.Append(ec.Value.Char);
				}
				else {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		EscapeChar? GetUnescapeChar(char c) {
			foreach (EscapeChar ec in escapeChars) {
				if (ec.Replacement == c) {
					return ec;
				}
			}
			return null;
		}

		EscapeChar? GetEscapeChar(char c) {
			foreach (EscapeChar ec in escapeChars) {
				if (ec.Char == c) {
					return ec;
				}
			}
			return null;
		}
	}
}
