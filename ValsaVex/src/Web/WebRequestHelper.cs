/*
 * Creates web requests from a string or a Uri. Before creating an https request, it sets the
 * process-wide certificate validation callback on ServicePointManager.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using ValsaVex.Tool;

namespace ValsaVex.Web
{
    /// <summary>
    /// The main Web request class used to send requests to a URL
    /// </summary>
    public class WebRequestHelper : WebRequest
    {
        private const String httpsSchemeName = "https";

        public static WebRequest Create(String requestUriString)
        {
            return CreateDefault(new Uri(requestUriString));
        }
        public static WebRequest Create(Uri requestUri)
        {
            return CreateDefault(requestUri);
        }
        public static WebRequest CreateDefault(Uri requestUri)
        {
            if (requestUri.Scheme == httpsSchemeName)
            {
                // Accepts a server certificate only when the SSL policy reports no errors. The
                // callback is global, so it replaces any earlier one and applies to every later
                // request in the process.
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            }
            return WebRequest.CreateDefault(requestUri);
        }
    }
}
