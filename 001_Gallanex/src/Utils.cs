using System.Net.Http;

namespace Gallanex
{
    public static class Utils
    {
        /// <summary>
        /// A new client on each call, through the proxy Tools finds for the service (none: direct).
        /// </summary>
        public static HttpClient GetConnectionInfos()
        {
            var (proxy, found) = Tools.GetDruidesProxy();
            if (!found)
                return new HttpClient();
            return new HttpClient(new HttpClientHandler() { UseProxy = true, Proxy = proxy });
        }
    }
}
