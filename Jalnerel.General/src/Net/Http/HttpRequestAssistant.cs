using System;
using Newtonsoft.Json;

namespace Jalnerel.Net.Http
{
    /// <summary>
    /// Builds requests from a base URL and a path, and sends them with a conversion of the
    /// response.
    /// </summary>
    public static class HttpRequestAssistant
    {
        public static HttpRequest Get(string baseUrl, string path, HttpParams parameters)
        {
            return Create(HttpRequestMethod.Get, baseUrl, path, parameters);
        }

        public static HttpRequest Post(string baseUrl, string path, HttpParams parameters)
        {
            return Create(HttpRequestMethod.Post, baseUrl, path, parameters);
        }

        static HttpRequest Create(HttpRequestMethod method, string baseUrl, string path, HttpParams parameters)
        {
            // Joined with exactly one slash: "http://host/api/" and "/service/x" give
            // "http://host/api/service/x".
            return new HttpRequest()
            {
                Url = baseUrl.TrimEnd('/') + "/" + path.TrimStart('/'),
                Method = method,
                Params = parameters
            };
        }

        /// <summary>
        /// Sends the request and returns the converted response. Any exception, from the request
        /// or the conversion, goes to errorHandler, and default(T) is returned if it doesn't throw.
        /// </summary>
        public static T Send<T>(HttpRequest request, Func<string, T> convert, Action<Exception> errorHandler)
        {
            try
            {
                request.Send();
                return convert(request.ResponseData);
            }
            catch (Exception ex)
            {
                errorHandler(ex);
                return default(T);
            }
        }

        public static Func<string, T> GetJsonConvertFunc<T>()
        {
            return data => JsonConvert.DeserializeObject<T>(data);
        }
    }
}
