namespace Jalnerel.Web.Mvc
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;
    
    /// <summary>
    /// Each overload builds a DomainRoute and adds it under the given name. Passing null for
    /// subdomain or domains turns off that check.
    /// </summary>
    public static class DomainRouteExtensions
    {
        #region Single Domain with Subdomain

        /// <summary>
        /// Maps the specified URL route.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string controller, string url)
        {
            // A null domains list means only the subdomain is checked.
            var route = new DomainRoute(subdomain, null, controller, url);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string controller, string url, object defaults)
        {
            // A null defaults object gives an empty defaults dictionary.
            var route = new DomainRoute(subdomain, null, controller, url, defaults);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults and constraints.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="constraints">The constraints.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string controller, string url, object defaults, object constraints)
        {
            // Constraints are checked by the base Route after the host test has passed.
            var route = new DomainRoute(subdomain, null, controller, url, defaults, constraints);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string controller, string url, IRouteHandler routeHandler)
        {
            // The given handler is used instead of the MvcRouteHandler that the other constructors
            // create.
            var route = new DomainRoute(subdomain, null, controller, url, routeHandler);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string controller, string url, object defaults, IRouteHandler routeHandler)
        {
            var route = new DomainRoute(subdomain, null, controller, url, defaults, routeHandler);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults and constraints.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="constraints">The constraints.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string controller, string url, object defaults, object constraints, IRouteHandler routeHandler)
        {
            var route = new DomainRoute(subdomain, null, controller, url, defaults, constraints, routeHandler);
            routes.Add(name, route);
            return route;
        }
        #endregion

        #region Multiple Domains

        /// <summary>
        /// Maps the specified URL route and set defaults.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string[] domains, string controller, string url)
        {
            // A null subdomain means only the full host name, without its port, is compared
            // against the list.
            var route = new DomainRoute(null, domains, controller, url);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string[] domains, string controller, string url, object defaults)
        {
            var route = new DomainRoute(null, domains, controller, url, defaults);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults and constraints.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="constraints">The constraints.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string[] domains, string controller, string url, object defaults, object constraints)
        {
            var route = new DomainRoute(null, domains, controller, url, defaults, constraints);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string[] domains, string controller, string url, IRouteHandler routeHandler)
        {
            // Host matching works the same as in the overloads without a handler; only the handler
            // used after a match differs.
            var route = new DomainRoute(null, domains, controller, url, routeHandler);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string[] domains, string controller, string url, object defaults, IRouteHandler routeHandler)
        {
            var route = new DomainRoute(null, domains, controller, url, defaults, routeHandler);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults and constraints.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="constraints">The constraints.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string[] domains, string controller, string url, object defaults, object constraints, IRouteHandler routeHandler)
        {
            var route = new DomainRoute(null, domains, controller, url, defaults, constraints, routeHandler);
            routes.Add(name, route);
            return route;
        }
        #endregion

        #region Multiple Domains with Subdomain

        /// <summary>
        /// Maps the specified URL route.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string[] domains, string controller, string url)
        {
            // By default this route matches when either the subdomain or one of the domains
            // matches. Set Requirement to Both on the returned route to demand both.
            var route = new DomainRoute(subdomain, domains, controller, url);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string[] domains, string controller, string url, object defaults)
        {
            var route = new DomainRoute(subdomain, domains, controller, url, defaults);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults and constraints.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="constraints">The constraints.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string[] domains, string controller, string url, object defaults, object constraints)
        {
            var route = new DomainRoute(subdomain, domains, controller, url, defaults, constraints);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string[] domains, string controller, string url, IRouteHandler routeHandler)
        {
            var route = new DomainRoute(subdomain, domains, controller, url, routeHandler);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string[] domains, string controller, string url, object defaults, IRouteHandler routeHandler)
        {
            var route = new DomainRoute(subdomain, domains, controller, url, defaults, routeHandler);
            routes.Add(name, route);
            return route;
        }

        /// <summary>
        /// Maps the specified URL route and set defaults and constraints.
        /// </summary>
        /// <param name="routes">The routes to add to.</param>
        /// <param name="name">The name.</param>
        /// <param name="subdomain">The subdomain.</param>
        /// <param name="domains">The domains.</param>
        /// <param name="controller">The controller.</param>
        /// <param name="url">The URL.</param>
        /// <param name="defaults">The defaults.</param>
        /// <param name="constraints">The constraints.</param>
        /// <param name="routeHandler">The route handler.</param>
        /// <returns>A route.</returns>
        public static Route MapDomainRoute(this RouteCollection routes, string name, string subdomain, string[] domains, string controller, string url, object defaults, object constraints, IRouteHandler routeHandler)
        {
            var route = new DomainRoute(subdomain, domains, controller, url, defaults, constraints, routeHandler);
            routes.Add(name, route);
            return route;
        }
        #endregion
    }

    #region DomainRoute
    /// <summary>
    /// Domain route class to support multi-domain routing
    /// </summary>
    public class DomainRoute : Route
    {
        #region Properties
        /// <summary>
        /// Gets the subdomain
        /// </summary>
        public string Subdomain { get; set; }

        /// <summary>
        /// Gets the domains
        /// </summary>
        public string[] Domains { get; set; }

        /// <summary>
        /// Gets the controller
        /// </summary>
        public string Controller { get; set; }

        /// <summary>
        /// Gets the match requirement
        /// </summary>
        public MatchRequirement Requirement { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initialize the domain route
        /// </summary>
        /// <param name="subdomain">The subdomain</param>
        /// <param name="domains">The multiple domains</param>
        /// <param name="controller">The controller</param>
        /// <param name="url">The URL pattern for the route</param>
        public DomainRoute(string subdomain, string[] domains, string controller, string url)
            : base(url, new MvcRouteHandler())
        {
            // Requirement keeps its default value here, so any further setting has to be made on
            // the returned route.
            Subdomain = subdomain;
            Controller = controller;
            Domains = domains;
        }

        /// <summary>
        /// Initialize the domain route
        /// </summary>
        /// <param name="subdomain">The subdomain</param>
        /// <param name="domains">The multiple domains</param>
        /// <param name="controller">The controller</param>
        /// <param name="url">The URL pattern for the route</param>
        /// <param name="defaults">Object that contains default route values</param>
        public DomainRoute(string subdomain, string[] domains, string controller, string url, object defaults)
            : base(url, new RouteValueDictionary(defaults), new MvcRouteHandler())
        {
            Subdomain = subdomain;
            Controller = controller;
            Domains = domains;
        }

        /// <summary>
        /// Initialize the domain route
        /// </summary>
        /// <param name="subdomain">The subdomain</param>
        /// <param name="domains">The multiple domains</param>
        /// <param name="controller">The controller</param>
        /// <param name="url">The URL pattern for the route</param>
        /// <param name="defaults">Object that contains default route values</param>
        /// <param name="constraints">Constraints for the route</param>
        public DomainRoute(string subdomain, string[] domains, string controller, string url, object defaults, object constraints)
            : base(url, new RouteValueDictionary(defaults), new RouteValueDictionary(constraints), new MvcRouteHandler())
        {
            Subdomain = subdomain;
            Controller = controller;
            Domains = domains;
        }

        /// <summary>
        /// Initialize the domain route
        /// </summary>
        /// <param name="subdomain">The subdomain</param>
        /// <param name="domains">The multiple domains</param>
        /// <param name="controller">The controller</param>
        /// <param name="url">The URL pattern for the route</param>
        /// <param name="routeHandler">The route handler</param>
        public DomainRoute(string subdomain, string[] domains, string controller, string url, IRouteHandler routeHandler)
            : base(url, routeHandler)
        {
            Subdomain = subdomain;
            Controller = controller;
            Domains = domains;
        }

        /// <summary>
        /// Initialize the domain route
        /// </summary>
        /// <param name="subdomain">The subdomain</param>
        /// <param name="domains">The multiple domains</param>
        /// <param name="controller">The controller</param>
        /// <param name="url">The URL pattern for the route</param>
        /// <param name="defaults">Object that contains default route values</param>
        /// <param name="routeHandler">The route handler</param>
        public DomainRoute(string subdomain, string[] domains, string controller, string url, object defaults, IRouteHandler routeHandler)
            : base(url, new RouteValueDictionary(defaults), routeHandler)
        {
            Subdomain = subdomain;
            Controller = controller;
            Domains = domains;
        }

        /// <summary>
        /// Initialize the domain route
        /// </summary>
        /// <param name="subdomain">The subdomain</param>
        /// <param name="domains">The multiple domains</param>
        /// <param name="controller">The controller</param>
        /// <param name="url">The URL pattern for the route</param>
        /// <param name="defaults">Object that contains default route values</param>
        /// <param name="constraints">Constraints for the route</param>
        /// <param name="routeHandler">The route handler</param>
        public DomainRoute(string subdomain, string[] domains, string controller, string url, object defaults, object constraints, IRouteHandler routeHandler)
            : base(url, new RouteValueDictionary(defaults), new RouteValueDictionary(constraints), routeHandler)
        {
            Subdomain = subdomain;
            Controller = controller;
            Domains = domains;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets route data
        /// </summary>
        /// <param name="httpContext">Current HttpContext</param>
        /// <returns></returns>
        /// <remarks>
        /// Pay attention to the use of OR in here. This is usually not the case for routing, but this route specifically designed to identify multiple domains and/or subdomains
        /// </remarks>
        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            try
            {
                // A missing Host header becomes empty, and an empty host never matches either
                // check.
                var host = httpContext.Request.Headers["HOST"] ?? string.Empty;
                bool checkDomainResult = false;
                bool checkSubdomainResult = false;

                // Check domains
                if (Domains != null && CheckDomains(host))
                {
                    checkDomainResult = true;
                }

                // Check subdomain
                if (Subdomain != null && CheckSubdomain(host))
                {
                    checkSubdomainResult = true;
                }

                // A route with neither Domains nor Subdomain set never matches.
                if (!checkDomainResult && !checkSubdomainResult)
                {
                    return null;
                }

                // Check if the target requires MatchRequirement to be both
                if (Requirement == MatchRequirement.Both)
                {
                    if (!(checkDomainResult && checkSubdomainResult))
                    {
                        return null;
                    }
                }

                // The URL pattern, defaults and constraints are only tried after the host has
                // matched.
                RouteData routeData = BuildRouteData(httpContext);
                if (routeData == null)
                {
                    return null;
                }

                // Sets the controller value to the given one, or prefixes the captured value with it
                if (Controller != null)
                {
                    UpdateControllerValue(routeData.Values);
                }

                return routeData;
            }
            catch
            {
                // Any exception makes this route decline, so routing moves on to the next route.
                return null;
            }
        }

        /// <summary>
        /// Build route data from current HttpContextBase
        /// </summary>
        /// <param name="httpContext">HttpContextBase instance</param>
        /// <returns>Resultant RouteData</returns>
        protected virtual RouteData BuildRouteData(HttpContextBase httpContext)
        {
            // Virtual so that a subclass can change how the path part is matched.
            return base.GetRouteData(httpContext);
        }

        /// <summary>
        /// Update the controller value in the passed in route value dictionary with the value for this DomainRoute
        /// </summary>
        /// <param name="values">The route values that should have its controller entry udpated</param>
        private void UpdateControllerValue(RouteValueDictionary values)
        {
            // If the controller value is empty, then use the given controller value i.e. Contoso
            if (!values.ContainsKey("controller"))
            {
                values.Add("controller", Controller);
                return;
            }

            // If the controller value is not empty, then, use the given controller to extend the controller value in the pattern.
            // For example, {something}.blah.com/Customer/{controller}
            // When calling http://developer.blah.com/ams/changePassword, the 'controller' will have a value of 'ams', if we use
            // and updated the 'controller' to be "custom", the result we want will be "customams" must be realied on. 
            var s = values["controller"] as string;
            // A controller value that is not a string is replaced outright.
            if (s == null)
            {
                values["controller"] = Controller;
                return;
            }

            // Prefixes the route Controller. For example, Controller "custom" and value "ams" give
            // "customams".
            values["controller"] = Controller + s;
        }

        /// <summary>
        /// Check whether the host is part of the registered domains
        /// </summary>
        /// <param name="host">The URL host value</param>
        /// <returns></returns>
        private bool CheckDomains(string host)
        {
            if (!string.IsNullOrEmpty(host))
            {
                if (Domains != null && Domains.Length > 0)
                {
                    return Domains.Any(d => CheckDomain(d, host));
                }
            }

            return false;
        }

        /// <summary>
        /// Check whether the host equal to the given domain
        /// </summary>
        /// <param name="domain">The domain value</param>
        /// <param name="host">The host value</param>
        /// <returns></returns>
        private bool CheckDomain(string domain, string host)
        {
            // remove port portion if any
            var indexOfColon = host.IndexOf(':');
            // With a host such as "example.com:8080", only "example.com" is compared. A host that
            // begins with a colon is left unchanged.
            if (indexOfColon > 0)
            {
                host = host.Substring(0, indexOfColon);
            }

            // The comparison ignores case. Domain entries must be bare host names without a port.
            return domain.Equals(host, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Check whether the host equal equal to the given subdomain
        /// </summary>
        /// <param name="host">The host value</param>
        /// <returns></returns>
        private bool CheckSubdomain(string host)
        {
            if (!string.IsNullOrEmpty(host))
            {
                // Only the first label is compared. "api.example.com" gives "api", and a host with
                // no dot never matches.
                var n = host.IndexOf('.');
                if (n > 0)
                {
                    string subdomainPart = host.Substring(0, n);
                    // Unlike the domain check, this comparison is ordinal and case-sensitive, and
                    // the port is not removed.
                    return subdomainPart.Equals(Subdomain);
                }
            }

            return false;
        }
        #endregion
    }
    #endregion
}
