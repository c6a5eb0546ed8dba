/*
 * Lists MYOB company files and checks whether a user name and password open a chosen file.
 * TestCompanyFileConnection first finds the file by its id through a full listing, then requests
 * it with the given credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Services;


namespace ValsaVex.External.MYOBApi.Helpers
{
    public static class CompanyServiceHelper
    {
        public static List<CompanyFile> GetAllCompanyFiles()
        {
            var companyService = new CompanyFileService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);
            return companyService.GetRange().ToList();
        }

        /// <summary>
        /// Only constructs and returns a credentials object; it stores nothing itself.
        /// </summary>
        public static CompanyFileCredentials SaveCompanyCredentialsToSession(string strUserName, string strPassword)
        {
            return new CompanyFileCredentials(strUserName, strPassword);
        }

        public static bool TestCompanyFileConnection(string companyID, string strUserName, string strPassword)
        {
            bool bRetVal = false;

            // The lookup runs outside the try, so a failure while listing files reaches the
            // caller. An unknown id gives a null file, which is still passed to Get.
            CompanyFile SelectedCompanyFile = GetCompanyFileByUID(companyID);
            CompanyFileCredentials CompanyFileCreds = new CompanyFileCredentials(strUserName, strPassword);
            
            try
            {
                var companyService = new CompanyFileService(ServiceHelper.APIConfiguration, null, ServiceHelper.KeyService);
                var response = companyService.Get(SelectedCompanyFile, CompanyFileCreds);

                // Success needs a returned company file with a non-empty Guid; any exception from
                // Get also counts as failure.
                if ((response != null) && (response.CompanyFile != null) && (response.CompanyFile.Id != System.Guid.Empty))
                {
                    bRetVal = true;
                }
            }
            catch (Exception ex)
            {
                bRetVal = false;
            }

            return bRetVal;
        }

        public static CompanyFile GetCompanyFileByUID(string companyUID)
        {
            // Compares against Guid.ToString(), which is lowercase with hyphens, so an uppercase
            // or brace-wrapped id finds nothing and returns null.
            return GetAllCompanyFiles().Where(c => c.Id.ToString() == companyUID).FirstOrDefault();
        }

    }
}
