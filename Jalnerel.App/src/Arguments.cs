/*
 * Wraps a command-line token list and answers lookups by exact token match. A name counts as a
 * flag if it appears anywhere, and it has a value if another token follows it; the filtered checks
 * also reject a next token that starts with "-" or "/". The read methods find the first occurrence
 * and return the token after it, converting it to int or bool where asked. A missing value raises
 * ArgumentNotFoundException. The list is copied once at construction and never changed afterward.
 */
using System;
using System.Collections.Generic;

namespace Jalnerel.App
{
    /// <summary>
    /// Carries the name that had no value; thrown by ReadString and so by every read method built
    /// on it.
    /// </summary>
    public class ArgumentNotFoundException : Exception
    {
        public string ArgName { get; private set; }

        public ArgumentNotFoundException(string argName) : base(String.Format("Argument \"{0}\" not found", argName))
        {
            this.ArgName = argName;
        }
    }

    public class Arguments
    {
        /// <summary>
        /// Matching is exact and case-sensitive because List.IndexOf uses default string equality,
        /// and only the first occurrence of a repeated name counts.
        /// </summary>
        private List<string> args = new List<string>();

        public Arguments(IEnumerable<string> args)
        {
            foreach (string arg in args)
            {
                this.args.Add(arg);
            }
        }

        // Check if a value for the argname specified is present
        public bool ContainsValue(string argname, bool filterSwitches)
        {
            int idx = args.IndexOf(argname);
            // No value follows when the name is absent or is the last token, e.g. ["-v"] gives idx
            // 0 == Count-1, so false.
            if (idx == -1 || idx == args.Count - 1)
            {
                return false;
            }

            // With filtering, ["-a","-b"] gives false for "-a" because "-b" looks like a switch; a
            // negative number such as "-5" is rejected the same way.
            if (filterSwitches)
            {
                String nextArg = args[idx + 1];
                if (nextArg.StartsWith("-") || nextArg.StartsWith("/"))
                {
                    return false;
                }
            }

            return true;
        }

        public bool ContainsValue(string argname)
        {
            return ContainsValue(argname, true);
        }

        // Either space delimited, -arg value, or slash/dash flag, -arg
        public bool ContainsFlag(string argname)
        {
            return (args.IndexOf(argname) != -1);
        }

        // Throws ArgumentNotFoundException if the arg isn't present
        public String ReadString(string argname)
        {
            // Passes false so that a value starting with "-" or "/", such as "-5", is still
            // returned.
            if (!ContainsValue(argname, false))
            {
                throw new ArgumentNotFoundException(argname);
            }

            // This finds the same first occurrence that the check above validated, so i + 1 is in
            // range.
            int i = args.IndexOf(argname);
            return args[i + 1];
        }

        // Throws if no argument, or if the argument string is unparsable
        public int ReadInt(string argname)
        {
            return Int32.Parse(ReadString(argname));
        }

        public int ReadInt(string argname, Int32 defaultVal)
        {
            Int32 result = 0;
            // ReadString still throws when no value exists; the default applies only to an
            // unparsable value, e.g. "abc" returns defaultVal.
            if (Int32.TryParse(ReadString(argname), out result))
            {
                return result;
            }

            return defaultVal;
        }

        public String ReadValueOrEmptyString(string argname)
        {
            // Uses the filtered check, so a value like "-5" yields "" here even though ReadString
            // would return it.
            if (ContainsValue(argname))
                return ReadString(argname);
            else
                return "";
        }

        // No exception, returns false if argument isn't there.
        public bool TryReadValue(string argname, out String value)
        {
            value = "";
            // Unfiltered, matching ReadString's own check, so the read below cannot throw.
            bool exists = ContainsValue(argname, false);

            if (exists)
            {
                value = ReadString(argname);
            }

            return exists;
        }

        public bool ContainsAllValues(IEnumerable<string> argnames)
        {
            foreach (String arg in argnames)
            {
                // An empty name list returns true.
                if (!ContainsValue(arg, true))
                {
                    return false;
                }
            }

            return true;
        }

        public bool ContainsAnyValues(IEnumerable<string> argnames)
        {
            // An empty name list returns false.
            foreach (String arg in argnames)
            {
                if (ContainsValue(arg, true))
                {
                    return true;
                }
            }

            return false;
        }

        public bool ContainsAllFlags(IEnumerable<string> argnames)
        {
            foreach (String arg in argnames)
            {
                if (!ContainsFlag(arg))
                {
                    return false;
                }
            }

            return true;
        }

        public bool ContainsAnyFlags(IEnumerable<string> argnames)
        {
            foreach (String arg in argnames)
            {
                if (ContainsFlag(arg))
                {
                    return true;
                }
            }

            return false;
        }

        // Handy for Yes/No and True/False flags
        public bool ReadBool(string argname)
        {
            String val = ReadString(argname);
            // "yes" and "true" match in any case, and "1" must match exactly; any other value,
            // including "no" or "0", gives false.
            return (val.Equals("YES", StringComparison.InvariantCultureIgnoreCase)
                      || val.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase)
                      || val.Equals("1"));
        }
    }
}
