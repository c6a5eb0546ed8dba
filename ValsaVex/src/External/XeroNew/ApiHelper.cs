/*
 * Wraps an AustralianPayrollNew client for one group. The constructor records the group name and
 * builds the client at once. It hands the client a DbTokenStore and an ApiUser whose Name is that
 * group name, which ties the client to that group's stored tokens.
 */
using System.Security.Cryptography.X509Certificates;
using Xero.Api.Payroll;
using Xero.Api.Example.Applications.Partner;
using Xero.Api.Core;
using Xero.Api.Core.Model;
using Xero.Api.Infrastructure.Model;
using Xero.Api.Infrastructure.OAuth;
using Xero.Api.Serialization;
using Consumer = Xero.Api.Infrastructure.OAuth.Consumer;
using Xero.Api.Infrastructure.Interfaces;
using System.Dynamic;

namespace ValsaVex.External.XeroNew
{
    public class ApiHelper
    {
        private AustralianPayrollNew auPayrollapi;
        private ApiUser apiUser;
        private DbTokenStore tokenStore;
        private string groupName;

        public ApiHelper(string groupName)
        {
            // GroupName must be set before CreateAuPayrollApi runs, because that method reads it
            // through XeroApiUser.
            GroupName = groupName;
            this.auPayrollapi = CreateAuPayrollApi();
        }

        protected string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        protected ApiUser XeroApiUser
        {
            get
            {
                return apiUser ?? new ApiUser {Name = GroupName};
            }
        }

        protected DbTokenStore TokenStore
        {
            get
            {
                return tokenStore ?? (new DbTokenStore());
            }
        }

        public AustralianPayrollNew AuPayrollApi
        {
            get
            {
                // The constructor normally fills the field. If it is ever null, the client is
                // rebuilt here and cached.
                return auPayrollapi = auPayrollapi ?? CreateAuPayrollApi();
            }
        }

        private AustralianPayrollNew CreateAuPayrollApi()
        {
            return new AustralianPayrollNew(TokenStore, XeroApiUser);
        }
    }
}
