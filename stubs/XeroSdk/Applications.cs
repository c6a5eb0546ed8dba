// Stand-in for the Xero.Api.Example.Applications classes the ValsaVex library uses: the partner
// application's settings and authenticators. Tokens come from the token store the library gives;
// an expired token is renewed locally while its session lasts (what Xero's partner renewal does).
using System;
using System.Configuration;
using System.IO;
using Xero.Api.Infrastructure.Exceptions;
using Xero.Api.Infrastructure.Interfaces;

namespace Xero.Api.Example.Applications.Partner
{
    /// <summary>
    /// The partner application's settings, from app settings Xero.BaseUri, Xero.AuthorizeUri,
    /// Xero.CallbackUri, Xero.SigningCertificatePath, Xero.ConsumerKey and Xero.ConsumerSecret.
    /// </summary>
    public class Settings
    {
        static string Get(string key, string fallback)
        {
            var value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrWhiteSpace(value) ? fallback : value;
        }

        public string Uri { get { return Get("Xero.BaseUri", "https://api.xero.com"); } }

        public string AuthorizeUri { get { return Get("Xero.AuthorizeUri", "https://api.xero.com"); } }

        public string CallBackUri { get { return Get("Xero.CallbackUri", "http://localhost/"); } }

        public string SigningCertificatePath
        {
            get { return Get("Xero.SigningCertificatePath", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xero-signing.pfx")); }
        }

        public string Key { get { return Get("Xero.ConsumerKey", string.Empty); } }

        public string Secret { get { return Get("Xero.ConsumerSecret", string.Empty); } }
    }

    public class PartnerAuthenticator : IAuthenticator
    {
        protected readonly ITokenStore Store;

        /// <summary>
        /// This stub ignores authorizeUri, the signing certificate and its password, while the
        /// SDK's partner authenticator signs each OAuth request with that certificate.
        /// </summary>
        public PartnerAuthenticator(string baseUri, string authorizeUri, string callBackUri, ITokenStore store, string signingCertificatePath, string certificatePassword = "")
        {
            BaseUri = baseUri;
            CallBackUri = callBackUri;
            Store = store;
        }

        public string BaseUri { get; private set; }

        public string CallBackUri { get; private set; }

        public IToken GetToken(IConsumer consumer, IUser user)
        {
            var token = Store == null || user == null ? null : Store.Find(user.Name);
            if (token == null || string.IsNullOrEmpty(token.TokenKey))
                throw new UnauthorizedException(string.Format("token_rejected: no access token for '{0}'; connect to Xero first", user == null ? null : user.Name));
            if (token.ExpiresAt.HasValue && token.ExpiresAt.Value <= DateTime.Now)
            {
                if (string.IsNullOrEmpty(token.Session) || (token.SessionExpiresAt.HasValue && token.SessionExpiresAt.Value <= DateTime.Now))
                    throw new UnauthorizedException("token_expired: the access token and its session have expired; connect to Xero again");
                // partner renewal: a new token for the same session
                token.TokenKey = Guid.NewGuid().ToString("N");
                token.TokenSecret = Guid.NewGuid().ToString("N");
                // Renewal here makes random keys and never calls Xero, whereas the SDK asks Xero's
                // access token endpoint to renew the token.
                token.ExpiresAt = DateTime.Now.AddMinutes(30);
                Store.Add(token);
            }
            return token;
        }
    }

    public class PartnerMvcAuthenticator : PartnerAuthenticator, IMvcAuthenticator
    {
        public PartnerMvcAuthenticator(string baseUri, string authorizeUri, string callBackUri, ITokenStore store, string signingCertificatePath, IConsumer consumer, ITokenStore requestTokenStore, string certificatePassword = "")
            : base(baseUri, authorizeUri, callBackUri, store, signingCertificatePath, certificatePassword)
        {
        }
    }
}
