using ValsaVex.External.Xero;
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2.Contact;
using MYOB.AccountRight.SDK.Contracts.Version2.PayrollCategory;
using MYOB.AccountRight.SDK.Services.Contact;
using MYOB.AccountRight.SDK.Services.PayrollCategory;
using System;

namespace ValsaVex.External.MYOBApi.Helpers
{
    /// <summary>
    /// Contains static functions for interacting with Service Layer Factory
    /// </summary>
    public static class ServiceHelper
    {     
        #region Auth Properties

        /// <summary>
        /// These statics are shared by every helper in the process. Each load call changes the file
        /// and login that all later lookups use.
        /// </summary>
        public static IApiConfiguration APIConfiguration { get; set; }

        public static SimpleOAuthKeyService KeyService { get; set; }

        #endregion

        #region File Parameter Properties
        public static CompanyFile CurrentCompanyFile { get; set; }

        public static CompanyFileCredentials CurrentCompanyFileCredentials { get; set; }
        #endregion

        /// <summary>
        /// Initialize Company file and authentication credentials
        /// </summary>
        /// <param name="company">Company file connection holding the file UID, user and password</param>
        public static void LoadCompanyFile(ValsaVex.External.Xero.Data.XeroAccessTokens company)
        {
            // If the file is not found or has an empty Id, nothing is assigned and the file and
            // credentials loaded earlier stay in use.
            CompanyFile cf = CompanyServiceHelper.GetCompanyFileByUID(company.CompanyUID);
            if (cf != null && cf.Id != Guid.Empty)
            {
                CompanyFileCredentials credentials = new CompanyFileCredentials(company.CompanyUserName, company.CompanyPassword);
                //Assign the file and credentials to static properties used thru out on MYOB
                CurrentCompanyFile = cf;
                CurrentCompanyFileCredentials = credentials;
            }
        }

        /// <summary>
        /// Initialize Company file and authentication credentials
        /// </summary>
        /// <param name="companyUID">Company File File UID bind in the XeroAccessTokens Table</param>
        public static void LoadCompanyFileFromCompany(string companyUID)
        {
            // The login is fetched separately by the same UID. File and credentials are assigned
            // together, and only when both lookups succeed, so they always belong to the same
            // file.
            CompanyFile cf = CompanyServiceHelper.GetCompanyFileByUID(companyUID);
            if (cf != null && cf.Id != Guid.Empty)
            {
                MYOBClient myobClient = new MYOBClient();
                var company = myobClient.GetCompanyFileConnection(companyUID);                              
               
                if (company!=null)
                {
                    CompanyFileCredentials credentials = new CompanyFileCredentials(company.CompanyUserName, company.CompanyPassword);
                    //Assign the file and credentials to static properties used thru out on MYOB
                    CurrentCompanyFile = cf;
                    CurrentCompanyFileCredentials = credentials;
                }
            }
        }

        /// <summary>
        /// Initialize Company file and authentication credentials
        /// </summary>
        /// <param name="groupName">Group Name bind in XeroGroups Table</param>
        public static void LoadCompanyFileFromGroup(string groupName)
        {
            // The group name is resolved to a company UID first. A missing group or an empty UID
            // leaves the current file unchanged.
            XeroDataManager xeroDataManagerContext = new XeroDataManager();
            var accountingGroup = xeroDataManagerContext.GetAccountingGroupsByGroupName(groupName);
            if (accountingGroup != null && !string.IsNullOrEmpty(accountingGroup.CompanyUID))
            {
                CompanyFile cf = CompanyServiceHelper.GetCompanyFileByUID(accountingGroup.CompanyUID);
                if (cf != null && cf.Id != Guid.Empty)
                {
                    MYOBClient myobClient = new MYOBClient();
                    var company = myobClient.GetCompanyFileConnection(accountingGroup.CompanyUID);

                    if (company != null)
                    {
                        CompanyFileCredentials credentials = new CompanyFileCredentials(company.CompanyUserName, company.CompanyPassword);
                        //Assign the file and credentials to static properties used thru out on MYOB
                        CurrentCompanyFile = cf;
                        CurrentCompanyFileCredentials = credentials;
                    }
                }
            }
        }

        /// <summary>
        /// Escapes a text value for use inside a quoted filter literal
        /// </summary>
        internal static string EscapeFilterValue(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal, e.g. it's
            // becomes it''s. Null stays null, and string.Format writes it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
