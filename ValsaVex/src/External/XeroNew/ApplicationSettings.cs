/*
 * Holds the base API URL, consumer and authenticator that XeroApiHelper builds and reads.
 */
using Xero.Api.Infrastructure.Interfaces;
using Xero.Api.Infrastructure.OAuth;

namespace ValsaVex.External.XeroNew
{
    public class ApplicationSettings
    {
        public string BaseApiUrl { get; set; }

        public Consumer Consumer { get; set; }

        public object Authenticator { get; set; }
    }
}
