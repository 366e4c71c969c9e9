/*
 * Finds the caller's IP address for a Web API request: the hosting context's user host address
 * first, then the remote endpoint address, else null.
 */
namespace Jalnerel.Web.Mvc
{
    using System.Net.Http;
    using System.ServiceModel.Channels;
    using System.Web;

    public static class ApiControllerExts
    {
        public static string GetClientIPAddress(this HttpRequestMessage request)
        {
      
            if (request.Properties.ContainsKey("MS_HttpContext"))
            {
                // The stored value must be an HttpContextWrapper, or this cast throws.
                return ((HttpContextWrapper)request.Properties["MS_HttpContext"]).Request.UserHostAddress;
            }

            if (request.Properties.ContainsKey(RemoteEndpointMessageProperty.Name))
            {
                var prop = (RemoteEndpointMessageProperty)request.Properties[RemoteEndpointMessageProperty.Name];
                return prop.Address;
            }

            return null;
        }
    }
}
