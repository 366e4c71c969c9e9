/*
 * Exercises the Jalnerel.Web helpers without a web server. Routing tests resolve hand-made
 * requests through the Context and Request stubs, which supply only a Host header and an
 * app-relative path. The other tests call the HTML, Open Graph, page-resource, tweet, validation,
 * client-IP and user-token helpers directly and compare the exact strings they return. OpenGraph
 * and PageExternals keep their state in a controller's ViewBag.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.ServiceModel.Channels;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Jalnerel.Web;
using Jalnerel.Web.Account;
using Jalnerel.Web.HTML;
using Jalnerel.Web.Mvc;
using Jalnerel.Web.Social;
using Xunit;

namespace BackEnd.Tests
{
    public class WebLibraryTests
    {
        /// <summary>
        /// Just enough of the web host's request for routing: the Host header and the path.
        /// </summary>
        class Context : HttpContextBase
        {
            readonly HttpRequestBase request;
            public Context(string host, string path) { request = new Request(host, path); }
            public override HttpRequestBase Request => request;
            /// <summary>
            /// Overridden as a no-op because the members of HttpContextBase itself throw
            /// NotImplementedException.
            /// </summary>
            public override void SetSessionStateBehavior(System.Web.SessionState.SessionStateBehavior behavior) { }
        }

        class Request : HttpRequestBase
        {
            readonly string path;
            readonly NameValueCollection headers = new NameValueCollection();
            public Request(string host, string path) { this.path = path; headers["HOST"] = host; }
            public override NameValueCollection Headers => headers;
            /// <summary>
            /// Routing reads this app-relative form, so "/list/5" becomes "~/list/5". PathInfo is
            /// empty, so nothing is appended to it.
            /// </summary>
            public override string AppRelativeCurrentExecutionFilePath => "~" + path;
            public override string PathInfo => "";
        }

        class PageController : Controller { }

        [Fact]
        public void DomainRoutesMatchBySubdomainOrDomainListAndRefuseOtherHosts()
        {
            var routes = new RouteCollection();
            // The first route matches the subdomain "api" on any domain. The second matches hosts
            // from a list and limits action to lowercase letters.
            routes.MapDomainRoute("api", "api", "Api", "{action}/{id}", new { action = "Index", id = "" });
            routes.MapDomainRoute("shop", new[] { "shop.example" }, "Shop", "{action}", new { action = "Index" }, new { action = "^[a-z]+$" });

            var api = routes.GetRouteData(new Context("api.example.com", "/list/5"));
            Assert.Equal("Api", api.Values["controller"]);
            Assert.Equal("list", api.Values["action"]);
            Assert.Equal("5", api.Values["id"]);
            // Domain-list matching ignores case and the port, so "SHOP.example:8080" is accepted.
            // "/cart2" fails the action pattern.
            var shop = routes.GetRouteData(new Context("SHOP.example:8080", "/cart"));
            Assert.Equal("Shop", shop.Values["controller"]);
            Assert.Null(routes.GetRouteData(new Context("shop.example", "/cart2")));
            // Subdomain matching is case-sensitive: "API" does not match "api". A different
            // subdomain matches neither route.
            Assert.Null(routes.GetRouteData(new Context("API.example.com", "/list/5")));
            Assert.Null(routes.GetRouteData(new Context("www.example.com", "/list/5")));

            // With MatchRequirement.Both the host must carry the subdomain and also be in the
            // domain list, so api.other.com is refused.
            var both = new DomainRoute("api", new[] { "api.example.com" }, "Api", "{action}") { Requirement = MatchRequirement.Both };
            Assert.NotNull(both.GetRouteData(new Context("api.example.com", "/x")));
            Assert.Null(both.GetRouteData(new Context("api.other.com", "/x")));

            // A captured controller is prefixed with the route's Controller.
            var customer = new DomainRoute("developer", null, "Customer", "{controller}/{action}");
            Assert.Equal("Customerams", customer.GetRouteData(new Context("developer.blah.com", "/ams/changePassword")).Values["controller"]);
        }

        [Fact]
        public void RouteExtensionsUseTheGivenHandlerWhichDropsHyphens()
        {
            var routes = new RouteCollection();
            // The controller pattern allows hyphens. HyphenatedRouteHandler removes them, turning
            // "my-page" into "mypage" and "show-all" into "showall", and hands back an MvcHandler.
            var route = routes.MapRoute("default", "{controller}/{action}", new { action = "Index" }, new { controller = "^[a-z-]+$" }, new HyphenatedRouteHandler());
            Assert.Same(route, routes["default"]);
            var context = new Context("www.example.com", "/my-page/show-all");
            var data = routes.GetRouteData(context);
            Assert.IsType<MvcHandler>(data.RouteHandler.GetHttpHandler(new System.Web.Routing.RequestContext(context, data)));
            Assert.Equal("mypage", data.Values["controller"]);
            Assert.Equal("showall", data.Values["action"]);
            // An uppercase letter and a digit fail the controller pattern, so no route matches.
            Assert.Null(routes.GetRouteData(new Context("www.example.com", "/My9/x")));
        }

        [Fact]
        public void SelectTagEncodesAndMarksTheSelectedOption()
        {
            // Value and text are HTML-encoded, a quote to &quot; and angle brackets to &lt; and
            // &gt;. The option is marked selected when the third argument equals the value.
            Assert.Equal("<option value=\"a&quot;b\" selected=\"selected\">&lt;A&gt;</option>" + Environment.NewLine, SelectTag.Create("a\"b", "<A>", "a\"b"));
            // Create compares the third argument with the value "uk", not the text, while Render
            // with true marks the same arguments as selected.
            Assert.DoesNotContain("selected", SelectTag.Create("uk", "United Kingdom", "United Kingdom"));
            Assert.Contains("selected", SelectTag.Render("uk", "United Kingdom", "United Kingdom", true).ToHtmlString());
        }

        [Fact]
        public void OpenGraphAndPageExternalsWorkThroughTheViewBag()
        {
            var viewBag = new PageController().ViewBag;
            // Until Setup runs the ViewBag holds nothing, so no tags are written.
            Assert.Equal("", OpenGraph.GetMetaTags(viewBag, "http://x.example/").ToHtmlString());
            OpenGraph.Setup(viewBag, "Tom & Jerry", "http://x.example/a.png");
            string tags = OpenGraph.GetMetaTags(viewBag, "http://x.example/").ToHtmlString();
            Assert.Contains("<meta property=\"og:title\" content=\"Tom &amp; Jerry\" />", tags);
            Assert.Contains("<meta property=\"og:url\" content=\"http://x.example/\" />", tags);

            PageExternals.AddCSS(viewBag, "site.css", "site.css");
            PageExternals.AddJS(viewBag, "app.js");
            // The file given twice is listed once, with "?v100" appended. RenderDefault writes
            // stylesheet links before scripts, each on its own line.
            Assert.Equal(new[] { "site.css?v100" }, PageExternals.GetCSS(viewBag));
            Assert.Equal("<link rel=\"stylesheet\" href=\"site.css?v100\" />" + Environment.NewLine + "<script src=\"app.js?v100\"></script>" + Environment.NewLine,
                PageExternals.RenderDefault(viewBag).ToHtmlString());
        }

        [Fact]
        public void TweetTextIsCutToFit()
        {
            var formatter = new TweetTextFormatter();
            // Text of up to 140 characters comes back unchanged, while 141 is cut to 137 plus
            // "..." so the result is exactly 140.
            Assert.Equal(new string('a', 140), formatter.Format(new string('a', 140)));
            Assert.Equal(new string('a', 137) + "...", formatter.Format(new string('a', 141)));
            // With a link the text budget is 116: 114 characters gain " -", and 115 are cut to 113
            // plus "...", both 116 long.
            Assert.Equal(new string('a', 114) + " -", formatter.Format(new string('a', 114), "http://t.example/x"));
            Assert.Equal(new string('a', 113) + "...", formatter.Format(new string('a', 115), "http://t.example/x"));
        }

        [Fact]
        public void EmailAddressesAreValidated()
        {
            Assert.True(Validation.ValidateEmailAddress("admin@example.test"));
            Assert.False(Validation.ValidateEmailAddress("not an address"));
            Assert.False(Validation.ValidateEmailAddress(null));
        }

        [Fact]
        public void ClientIpComesFromTheSelfHostedEndpoint()
        {
            var request = new HttpRequestMessage();
            // Without a RemoteEndpointMessageProperty in the request's Properties there is no
            // address to read, so the result is null.
            Assert.Null(request.GetClientIPAddress());
            request.Properties[RemoteEndpointMessageProperty.Name] = new RemoteEndpointMessageProperty("10.1.2.3", 5000);
            Assert.Equal("10.1.2.3", request.GetClientIPAddress());
        }

        [Fact]
        public void UserTokensAndTheirErrors()
        {
            Assert.Equal("tokenc=abc&tokenv=123", new UserToken("abc", "123").ToParams());
            // A token built with no arguments still writes both parameter names, with empty
            // values.
            Assert.Equal("tokenc=&tokenv=", new UserToken().ToParams());
            Assert.Equal("A user account with this e-mail address and password could not be found.", new UserTokenException(UserTokenError.UserError).Message);
            Assert.Equal("An unexpected error occurred.", new UserTokenException().Message);
            Assert.Equal(UserTokenError.TokenError, new UserTokenException(UserTokenError.TokenError).UserTokenError);
        }
    }
}
