/*
 * Keeps one process-wide Xero connection setup in static state. InitializeNewXeroApi records the
 * group name, connection type and callback URL, builds the consumer and a PartnerMvcAuthenticator
 * into _applicationSettings, and drops any cached clients. CoreApi and AuPayRollApi then build
 * clients from those settings on first use and cache them until the next initialisation. Consumer,
 * MvcAuthenticator, CoreApi and AuPayRollApi all read _applicationSettings, so
 * InitializeNewXeroApi must run first. Because every member is static, all callers in the process
 * share one group at a time.
 */
using Xero.Api.Infrastructure.OAuth;
using Xero.Api.Serialization;
using Xero.Api.Infrastructure.Interfaces;
using Xero.Api.Core;
using Xero.Api.Example.Applications.Partner;
using Xero.Api.Infrastructure.RateLimiter;
using Xero.Api.Payroll;
using System.Configuration;
using ValsaVex.External.Xero;
using Xero.Api.Core.Model;
using Xero.Api.Infrastructure.Model;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Dynamic;
using System.Web;

namespace ValsaVex.External.XeroNew
{
    public static class XeroApiHelper
    {
        public static string SigningCertificatePassword { get { return ConfigurationManager.AppSettings["SigningCertificatePassword"]; } }
        /// <summary>
        /// This name carries the ":T" suffix for timesheet connections. It names the ApiUser and
        /// keys the DbTokenRepository in DeleteXeroConnection.
        /// </summary>
        public static string GroupName { get; set; }
        public static string CallBackUrl { get; set; }
        public static string XeroConnectionType { get; set; }
        private static readonly Settings AppSettings = new Settings();
        private static ApplicationSettings _applicationSettings;
        /// <summary>
        /// These cached clients are reset to null by InitializeNewXeroApi, so the next call
        /// rebuilds them for the new group.
        /// </summary>
        private static XeroCoreApi _coreAPI;
        private static AustralianPayroll _auPayRollAPI;

        public static ApiUser User()
        {
            return new ApiUser {Name = GroupName };
        }

        public static IConsumer Consumer()
        {
            return _applicationSettings.Consumer;
        }

        public static IMvcAuthenticator MvcAuthenticator()
        {
            return (IMvcAuthenticator)_applicationSettings.Authenticator;
        }

        public static XeroCoreApi CoreApi()
        {
            // A client is built only when none is cached and the authenticator is an
            // IAuthenticator. Otherwise the cached value is returned, which may be null. The rate
            // limiter is given a 5-second span and a count of 5.
            if (_coreAPI == null && _applicationSettings.Authenticator is IAuthenticator)
            {
                _coreAPI = new XeroCoreApi
                (
                    _applicationSettings.BaseApiUrl,
                    _applicationSettings.Authenticator as IAuthenticator,
                    _applicationSettings.Consumer,
                    User(),
                    new DefaultMapper(),
                    new DefaultMapper(),
                    new RateLimiter(TimeSpan.FromSeconds(5), 5)
                );

                return _coreAPI;
            }

            return _coreAPI;
        }

        public static AustralianPayroll AuPayRollApi()
        {
            if (_auPayRollAPI == null && _applicationSettings.Authenticator is IAuthenticator)
            {
                _auPayRollAPI = new AustralianPayroll(
                    _applicationSettings.BaseApiUrl,
                    _applicationSettings.Authenticator as IAuthenticator,
                    _applicationSettings.Consumer,
                    User(),
                    new DefaultMapper(),
                    new DefaultMapper(),
                    new RateLimiter(TimeSpan.FromSeconds(5), 5));

                return _auPayRollAPI;
            }

            return _auPayRollAPI;
        }

        public static void DeleteXeroConnection()
        {
            var groupName = XeroApiHelper.GroupName;
            // Nothing is deleted when no group has been set, and the cached clients are left as
            // they are either way.
            if (!string.IsNullOrEmpty(groupName))
            {
                var tokenRepository = new DbTokenRepository(groupName);
                tokenRepository.DeleteXeroTokens();
            }
        }

        public static void InitializeNewXeroApi(string groupName, string serverAddress, bool isTimesheetConnection=false)
        {
            // For example, "Payroll" with isTimesheetConnection true gives GroupName "Payroll:T"
            // and XeroConnectionType "T". With false it gives "Payroll" and "G".
            XeroApiHelper.GroupName = string.Format("{0}{1}", groupName, isTimesheetConnection ? ":T" : string.Empty);
            XeroApiHelper.XeroConnectionType = isTimesheetConnection ? "T" : "G";
            // This call must come after the two assignments above, whose values it encodes into
            // the URL. It must also come before Initialise, which hands CallBackUrl to the
            // authenticator.
            SetXeroNewApiCallBackUrl(serverAddress);
            Initialise();
            // The clients are cleared after Initialise so that ones built for an earlier group or
            // authenticator are not reused.
            _coreAPI = null;
            _auPayRollAPI = null;
        }
        private static void SetXeroNewApiCallBackUrl(string serverAddress)
        {
            // For the timesheet example this gives
            // {server}/Accounts/XeroSetup.aspx?group=Payroll%3aT&newapi=yes&conType=T, because
            // UrlEncode turns ':' into %3a.
            CallBackUrl = string.Format("{0}/Accounts/XeroSetup.aspx?{1}={2}&{3}={4}&{5}={6}",
                                           serverAddress,
                                           "group", HttpUtility.UrlEncode(GroupName),
                                           "newapi", HttpUtility.UrlEncode("yes"),
                                            "conType", HttpUtility.UrlEncode(XeroConnectionType));
        }
        private static void Initialise()
        {
            var dbTokenStore = new DbTokenStore();
            var memoryRequestTokenStore = new MemoryRequestTokenStore();
            // AuthorizeUri is used both as the base API URL and as the authenticator's first two
            // URI arguments.
            string baseApiUrl = AppSettings.AuthorizeUri;
            string certificatePath = AppSettings.SigningCertificatePath.ToAbsolutePath();
            string certPassword = XeroApiHelper.SigningCertificatePassword;
            string consumerKey = AppSettings.Key;
            string consumerSecret = AppSettings.Secret;
            var appConsumer = new Consumer(consumerKey, consumerSecret);
            
            // The authenticator receives the database-backed DbTokenStore and the static in-memory
            // MemoryRequestTokenStore, plus the absolute certificate path and the password read
            // above.
            var authenticator = new PartnerMvcAuthenticator(
                baseApiUrl,
                baseApiUrl,
                XeroApiHelper.CallBackUrl,
                dbTokenStore,
                certificatePath,
                appConsumer,
                memoryRequestTokenStore,
                certPassword
            );

            // These settings replace the previous ones entirely. Clients cached before this point
            // keep the old authenticator until they are cleared.
            _applicationSettings = new ApplicationSettings
            {
                BaseApiUrl = baseApiUrl,
                Consumer = appConsumer,
                Authenticator = authenticator
            };
        }
    }
}
