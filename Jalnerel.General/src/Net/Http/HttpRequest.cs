using System.Net;
using System.Text;

namespace Jalnerel.Net.Http
{
    public enum HttpRequestMethod
    {
        Get,
        Post
    }

    /// <summary>
    /// One HTTP request. GET puts Params in the query string, POST sends them as a form. Send
    /// throws WebException on a failed connection or an error status, and otherwise leaves the
    /// response text in ResponseData.
    /// </summary>
    public class HttpRequest
    {
        public string Url { get; set; }

        public HttpRequestMethod Method { get; set; } = HttpRequestMethod.Get;

        public HttpParams Params { get; set; } = new HttpParams();

        public string ResponseData { get; private set; }

        public void Send()
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                string query = Params.ToUrlEncoded();
                if (Method == HttpRequestMethod.Post)
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    ResponseData = client.UploadString(Url, "POST", query);
                }
                else
                {
                    ResponseData = client.DownloadString(Url + "?" + query);
                }
            }
        }
    }
}
