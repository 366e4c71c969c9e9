/*
 * Parses text of the form key=value;key=value into a string dictionary that callers can query
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnerel.General.Data
{
    public class SemicolonKeyValueReader : Dictionary<string, string>
    {
        public SemicolonKeyValueReader(string data)
        {
            // break up into semicolon separated key value pairs
            string[] keyValuePairs = data.Split(';');
            foreach (var keyValue in keyValuePairs)
            {
                // Splits at the first '=' only, so values may contain '='. Segments without '='
                // are skipped.
                string[] kvValues = keyValue.Split(new[] { '=' }, 2);
                if (kvValues.Length == 2)
                {
                    string key = kvValues[0].Trim('\r', '\n', '\t', ' ');
                    string value = kvValues[1];
                    // Keys are trimmed but values are not, and a repeated key keeps its last
                    // value.
                    this[key] = value;
                }
            }
        }

        public bool ContainsKeys(params string[] keys)
        {
            // Returns true when no keys are given.
            return keys.All(ContainsKey);
        }
    }
}
