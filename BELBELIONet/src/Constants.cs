using System.Configuration;

namespace BELBELIO.Common
{
    /// <summary>
    /// Server settings, read from appSettings of the program's App.config.
    /// </summary>
    public static class Constants
    {
        public static string requestBaseUrl = setting("requestBaseUrl", "https://openapi.filehost.example");
        public static string certificationId = setting("certificationId", "");
        public static string certificationKey = setting("certificationKey", "");

        // {0} session id, {1} certificationId, {2} certificationKey
        public static string authorizationString = "Bearer {0}:{1}:{2}";

        static string setting(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }
    }
}
