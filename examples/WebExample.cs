/*
 * Builds a route table, wraps the given host and path in a minimal request context and asks the
 * table for route data, then prints the matched values or "no route". Routes are tried in the
 * order they were added, so the two domain routes get the first chance before the plain route.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Routing;
using Jalnerel.Web.Mvc;

namespace Examples
{
    /// <summary>
    /// Jalnerel.Web: plays the web host's part for one request and resolves it through a
    /// subdomain route, a domain-list route and a plain route.
    /// </summary>
    static class WebExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: web <host> <path>");
                return 1;
            }
            var routes = new RouteCollection();
            routes.MapDomainRoute("api", "api", "Api", "{action}/{id}", new { action = "Index", id = "" });
            routes.MapDomainRoute("shop", new[] { "shop.example", "store.example" }, "Shop", "{action}", new { action = "Index" });
            routes.MapRoute("default", "{controller}/{action}", new { controller = "Home", action = "Index" }, new HyphenatedRouteHandler());

            var context = new Context(args[0], args[1]);
            // GetRouteData returns null when no route matches the host and path.
            var data = routes.GetRouteData(context);
            if (data == null)
            {
                Console.WriteLine("no route");
                return 0;
            }
            // As the host does next: the route's handler takes the request.
            data.RouteHandler.GetHttpHandler(new RequestContext(context, data));
            foreach (var value in data.Values)
                Console.WriteLine($"{value.Key} = {value.Value}");
            return 0;
        }

        /// <summary>
        /// Only Request and session behavior are overridden; other HttpContextBase members keep the
        /// base behavior of throwing NotImplementedException.
        /// </summary>
        class Context : HttpContextBase
        {
            readonly HttpRequestBase request;
            public Context(string host, string path) { request = new Request(host, path); }
            public override HttpRequestBase Request => request;
            public override void SetSessionStateBehavior(System.Web.SessionState.SessionStateBehavior behavior) { }
        }

        class Request : HttpRequestBase
        {
            readonly string path;
            readonly NameValueCollection headers = new NameValueCollection();
            /// <summary>
            /// NameValueCollection compares keys without case by default, so a lookup of Host finds
            /// this entry.
            /// </summary>
            public Request(string host, string path) { this.path = path; headers["HOST"] = host; }
            public override NameValueCollection Headers => headers;
            /// <summary>
            /// Routing reads the app-relative path, so a path of /shop/list becomes ~/shop/list;
            /// PathInfo stays empty so the whole path is matched.
            /// </summary>
            public override string AppRelativeCurrentExecutionFilePath => "~" + path;
            public override string PathInfo => "";
        }
    }
}
