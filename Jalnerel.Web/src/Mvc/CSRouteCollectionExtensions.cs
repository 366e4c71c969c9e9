namespace Jalnerel.Web.Mvc
{
    using System.Web.Mvc;
    using System.Web.Routing;
    using System.Web.UI;
    
    /// <summary>
    /// Lets a custom IRouteHandler be supplied, which the built-in MapRoute overloads do not take.
    /// </summary>
    public static class CSRouteCollectionExtensions
    {
        #region Standard MapRoute extensions

        /// <summary>
        /// Maps the specified URL route.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="url">The URL.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapRoute(this RouteCollection routes, string name, string url, IRouteHandler routeHandler)
        {
            Route route = new Route(url, routeHandler);
            // RouteCollection.Add throws if the name is already registered.
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapRoute(this RouteCollection routes, string name, string url, object defaults, IRouteHandler routeHandler)
        {
            // A null defaults object gives an empty dictionary.
            Route route = new Route(url, new RouteValueDictionary(defaults), routeHandler);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults and constraints.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="constraints">The constraints.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapRoute(this RouteCollection routes, string name, string url, object defaults, object constraints, IRouteHandler routeHandler)
        {
            // The anonymous-object properties become constraint entries, checked as regular
            // expressions or IRouteConstraint instances.
            Route route = new Route(url, new RouteValueDictionary(defaults), new RouteValueDictionary(constraints), routeHandler);
            routes.Add(name, route);
            return route;
        }

        #endregion
    }
}
