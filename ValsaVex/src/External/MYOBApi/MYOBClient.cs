/*
 * Gives callers one entry point for MYOB connection data. OAuth request info and per-company-file
 * tokens are read, saved and deleted through a DbTokenRepository created fresh for each call. A
 * company file connection is stored only after CompanyServiceHelper confirms that the credentials
 * open that file.
 */
using System.Collections.Generic;

using ValsaVex.External.MYOBApi.Helpers;
using ValsaVex.External.Xero.Data;
using ValsaVex.External.Xero;

namespace ValsaVex.External.MYOBApi
{
    public class MYOBClient
    {
        #region OAuth

        public OAuthInfo GetMYOBAuthInfo()
        {
            DbTokenRepository TokenRepo = new DbTokenRepository(string.Empty);
            return TokenRepo.GetRequestTokenForMYOB();
        }

        public bool SaveMYOBAuthInfo(OAuthInfo oauthInfo)
        {
            DbTokenRepository TokenRepo = new DbTokenRepository(string.Empty);
            // The repository's result, if any, is not checked; true is returned whenever the call
            // does not throw.
            TokenRepo.SaveRequestTokenForMYOB(oauthInfo);
            return true;
        }

        public bool DeleteMYOBAuthInfo()
        {
            DbTokenRepository TokenRepo = new DbTokenRepository(string.Empty);
            // Same as the save: true comes back whenever the repository call does not throw.
            TokenRepo.DeleteRequestTokenForMYOB();
            return true;
        }

        #endregion OAuth

        public bool TestAndSaveCompanyFileConnection(XeroAccessTokens accessToken)
        {
            bool bRetVal = false;

            // The test uses the company id, user name and password carried on the token object;
            // when it fails, nothing is saved and false is returned.
            if (CompanyServiceHelper.TestCompanyFileConnection(accessToken.CompanyUID, accessToken.CompanyUserName, accessToken.CompanyPassword)) 
            {
                bRetVal = SaveCompanyFile(accessToken);     
            }
            return bRetVal;
        }

        public bool DeleteCompanyFileConnection(string companyUID)
        {
            DbTokenRepository TokenRepo = new DbTokenRepository(string.Empty);
            return TokenRepo.DeleteMYOBAccessTokenByCompanyUID(companyUID);
        }

        public List<XeroAccessTokens> GetAllCompanyConnections()
        {
            DbTokenRepository TokenRepo = new DbTokenRepository(string.Empty);
            return TokenRepo.GetAllMYOBAccessTokens();
        }

        public XeroAccessTokens GetCompanyFileConnection(string companyUID)
        {
            DbTokenRepository TokenRepo = new DbTokenRepository(string.Empty);
            return TokenRepo.GetMYOBAccessTokenByCompanyUID(companyUID);
        }

        /// <summary>
        /// Private, so a token is saved only through TestAndSaveCompanyFileConnection after a
        /// successful test.
        /// </summary>
        private bool SaveCompanyFile(XeroAccessTokens accessToken)
        {
            DbTokenRepository TokenRepo = new DbTokenRepository(string.Empty);
            TokenRepo.SaveAccessTokenForMYOB(accessToken);
            return true;
        }

    }
}
