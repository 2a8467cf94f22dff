using System.Configuration;

namespace Gallanex
{
    /// <summary>
    /// Base addresses of the service for each environment, read from app.config (appSettings).
    /// </summary>
    public static class EnvironnementUrl
    {
        public static string DEVEL { get { return ConfigurationManager.AppSettings["EnvironnementUrl.DEVEL"]; } }
        public static string VALID { get { return ConfigurationManager.AppSettings["EnvironnementUrl.VALID"]; } }
        public static string PRODUCTION { get { return ConfigurationManager.AppSettings["EnvironnementUrl.PRODUCTION"]; } }
    }
}
