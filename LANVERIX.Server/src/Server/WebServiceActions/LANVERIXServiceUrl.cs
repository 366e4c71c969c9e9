/*
 * Holds the service base address and joins relative paths onto it, dropping one leading slash:
 * "/lanverix/refreshkey" becomes BaseUrl followed by "lanverix/refreshkey".
 */
namespace LANVERIX.Server.WebServiceActions {
    public static class LANVERIXServiceUrl {
        public const string BaseUrl = "http://licensing-api.example/api/";
        public static string GetUrl(string path) {
            // Null or empty yields the bare base.
            if (string.IsNullOrEmpty(path)) {
                return BaseUrl;
            }
            if (path[0] == '/') {
                return BaseUrl + path.Substring(1);
            }
            return BaseUrl + path;
        }
    }
}
