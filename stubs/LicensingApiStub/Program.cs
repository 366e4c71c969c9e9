// STAND-IN for the maker's licensing web API (http://licensing-api.example/api/), which can't be
// reached here. Not part of the product. Runs and tests reach it through the proxy setting
// http_proxy=http://127.0.0.1:<port>, so no URL in the code changes.
//   GET /api/service/getaccount?username=&password=  a plain sign-in: any non-empty pair gets an
//       account (id derived from the username, a new token valid for a day); empty ones get 401.
//   /api/lanverix/registerkey, refreshkey, DeregisterKey  the licence server: always refused (403).
//   anything else: 404.
using System;
using System.Net;
using System.Text;
using LANVERIX.WebServiceMessages;
using Newtonsoft.Json;

namespace LicensingApiStub
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8399;
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://*:{port}/");
            listener.Start();
            Console.WriteLine($"Licensing API stand-in listening on port {port}");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + ex.Message);
                }
                context.Response.Close();
            }
        }

        static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            Console.WriteLine($"{context.Request.HttpMethod} {path}");
            switch (path.ToLowerInvariant())
            {
                case "/api/service/getaccount":
                    string username = context.Request.QueryString["username"];
                    string password = context.Request.QueryString["password"];
                    if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                    {
                        Write(context, 401, "Username and password are required");
                        return;
                    }
                    Write(context, 200, JsonConvert.SerializeObject(new AccountData
                    {
                        AccountId = AccountIdOf(username),
                        Token = Guid.NewGuid(),
                        TokenValidTo = DateTime.UtcNow.AddDays(1)
                    }));
                    return;
                case "/api/lanverix/registerkey":
                case "/api/lanverix/refreshkey":
                case "/api/lanverix/deregisterkey":
                    Write(context, 403, "Refused: the licence server stand-in grants no licences");
                    return;
                default:
                    Write(context, 404, "Not found");
                    return;
            }
        }

        /// <summary>
        /// The same positive id for the same username on every run (FNV-1a, 1 to 1000000).
        /// </summary>
        static int AccountIdOf(string username)
        {
            uint hash = 2166136261;
            foreach (char c in username)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)(hash % 1000000) + 1;
        }

        static void Write(HttpListenerContext context, int status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
