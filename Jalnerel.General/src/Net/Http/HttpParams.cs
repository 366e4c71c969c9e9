using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnerel.Net.Http
{
    /// <summary>
    /// Ordered name/value pairs of a request; Add returns the same instance so calls chain.
    /// </summary>
    public class HttpParams
    {
        readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

        public HttpParams Add(string name, string value)
        {
            items.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        /// <summary>
        /// URL-encoded "a=1&amp;b=2", used for a query string and for a form body alike.
        /// </summary>
        public string ToUrlEncoded()
        {
            return string.Join("&", items.Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value)));
        }
    }

    /// <summary>
    /// Starts a parameter list: HttpParamsCreator.Add("a", "1").Add("b", "2").
    /// </summary>
    public static class HttpParamsCreator
    {
        public static HttpParams Add(string name, string value)
        {
            return new HttpParams().Add(name, value);
        }
    }
}
