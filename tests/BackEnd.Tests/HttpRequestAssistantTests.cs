using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Jalnerel.Net.Http;
using Xunit;

namespace BackEnd.Tests
{
    public class HttpRequestAssistantTests
    {
        [Fact]
        public void GetSendsAQueryStringAndPostAForm()
        {
            int port = TestLicenseServer.FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var seen = new List<string>();
            var serve = Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var context = listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                        seen.Add($"{context.Request.HttpMethod} {context.Request.RawUrl} {reader.ReadToEnd()}");
                    var bytes = Encoding.UTF8.GetBytes("\"done\"");
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });

            var baseUrl = $"http://127.0.0.1:{port}/api/";
            var got = HttpRequestAssistant.Send(HttpRequestAssistant.Get(baseUrl, "/a/b", HttpParamsCreator.Add("name", "x y").Add("n", "1&2")),
                HttpRequestAssistant.GetJsonConvertFunc<string>(), e => throw e);
            var post = HttpRequestAssistant.Post(baseUrl, "c", HttpParamsCreator.Add("k", "v=1"));
            post.Send();
            serve.Wait(5000);
            listener.Stop();

            Assert.Equal("done", got);
            Assert.Equal("\"done\"", post.ResponseData);
            Assert.Equal(new[] { "GET /api/a/b?name=x%20y&n=1%262 ", "POST /api/c k=v%3D1" }, seen);
        }

        [Fact]
        public void SendHandsAFailureToTheErrorHandler()
        {
            Exception seen = null;
            var request = new HttpRequest { Url = $"http://127.0.0.1:{TestLicenseServer.FreePort()}/" };
            Assert.Null(HttpRequestAssistant.Send(request, data => data, e => seen = e));
            Assert.IsType<WebException>(seen);
        }
    }
}
