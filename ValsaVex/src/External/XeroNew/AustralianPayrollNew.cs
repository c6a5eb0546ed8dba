/*
 * Subclasses the Xero AustralianPayroll client so callers only supply a token store and a user.
 * The API and authorise URIs, callback, key, secret and signing certificate path come from one
 * static Settings instance. The certificate password comes from the SigningCertificatePassword app
 * setting.
 */
using System.Configuration;

using Xero.Api.Example.Applications.Partner;
using Xero.Api.Infrastructure.Interfaces;
using Xero.Api.Infrastructure.OAuth;
using Xero.Api.Infrastructure.RateLimiter;
using Xero.Api.Payroll;
using Xero.Api.Serialization;

namespace ValsaVex.External.XeroNew
{
    public class AustralianPayrollNew : AustralianPayroll
    {
        /// <summary>
        /// A single mapper is shared by every instance and passed as both mapper arguments.
        /// </summary>
        private static readonly DefaultMapper Mapper = new DefaultMapper();
        private static readonly Settings ApplicationSettings = new Settings();
        public static string SigningCertificatePassword { get { return ConfigurationManager.AppSettings["SigningCertificatePassword"]; } }

        /// <summary>
        /// When includeRateLimiter is false, which is the default, null is passed instead of a rate
        /// limiter.
        /// </summary>
        public AustralianPayrollNew(ITokenStore store, IUser user, bool includeRateLimiter = false)
            : base(ApplicationSettings.Uri,
                   new PartnerAuthenticator(
                     ApplicationSettings.Uri,
                     ApplicationSettings.AuthorizeUri,
                     ApplicationSettings.CallBackUri,
                     store,
                     ApplicationSettings.SigningCertificatePath,
                     SigningCertificatePassword
                   ),
                   new Consumer(ApplicationSettings.Key,
                                ApplicationSettings.Secret),
                    user,
                    Mapper,
                    Mapper,
                    includeRateLimiter ? new RateLimiter() : null)
        {
        }
    }
}
