/*
 * Removes hyphens from the controller and action route values before MVC handling, so "my-page"
 * matches "mypage".
 */
namespace Jalnerel.Web.Mvc
{
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;

    public class HyphenatedRouteHandler : MvcRouteHandler
    {
        protected override IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            // Both keys must hold values; a missing one makes ToString throw.
            requestContext.RouteData.Values["controller"] =
           requestContext.RouteData.Values["controller"].ToString().Replace("-", "");

            requestContext.RouteData.Values["action"] =
                requestContext.RouteData.Values["action"].ToString().Replace("-", "");
            return base.GetHttpHandler(requestContext);
        }
    }

}
