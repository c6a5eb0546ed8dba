/*
 * Exposes the Dynu API settings as static read-only properties, each reading an appSettings entry
 * by a fixed key every time it is accessed. A missing key yields null, which callers get back
 * unchanged.
 */
using System.Configuration;

namespace ValsaVex.External.Dynu.Data
{
    /// <summary>
    /// Reads the Dynu API settings from the application settings
    /// </summary>
    public class DynuAPIConfigHandler
    {
        /// <summary>
        /// Key names looked up in appSettings; renaming one means renaming the matching
        /// configuration entry too.
        /// </summary>
        private const string Header_DynuAccountId = "DynuAccountId";
        private const string Header_DynuClientId = "DynuClientId";
        private const string Header_DynuClientSecret = "DynuClientSecret";
        private const string Header_DynuBaseUrl = "DynuBaseUrl";
        private const string Header_DynuUpdateUrl = "DynuUpdateUrl";
        private const string Header_DynuUserId = "DynuUserId";
        /// <summary>
        /// The configuration key is DynuPassword_MD5, so the DynuPassword property reads that
        /// entry.
        /// </summary>
        private const string Header_DynuPassword = "DynuPassword_MD5";
        private const string Header_DynuDomainName = "DynuDomainName";

        public static string DynuAccountId
        {
            get
            {
                return ConfigurationManager.AppSettings[Header_DynuAccountId];
            }
        }

        public static string DynuClientId
        {
            get
            {
                return ConfigurationManager.AppSettings[Header_DynuClientId];
            }
        }

        public static string DynuClientSecret
        {
            get
            {
                return ConfigurationManager.AppSettings[Header_DynuClientSecret];
            }
        }

        public static string DynuBaseUrl
        {
            get
            {
                // Callers append relative paths such as oauth2/token directly, so the configured
                // value needs its trailing slash.
                return ConfigurationManager.AppSettings[Header_DynuBaseUrl];
            }
        }

        public static string DynuUpdateURL
        {
            get
            {
                return ConfigurationManager.AppSettings[Header_DynuUpdateUrl];
            }
        }

        public static string DynuDomainName
        {
            get
            {
                // Compared case-insensitively with API domain names to drop the parent domain from
                // subdomain lists.
                return ConfigurationManager.AppSettings[Header_DynuDomainName];
            }
        }

        public static string DynuUserId
        {
            get
            {
                return ConfigurationManager.AppSettings[Header_DynuUserId];
            }
        }

        public static string DynuPassword
        {
            get
            {
                return ConfigurationManager.AppSettings[Header_DynuPassword];
            }
        }
    }
}
