/*
 * Stores and reads OAuth token records and timesheet category mappings, sending lookups through a
 * XeroDataManager and writes through each record's own Save and Delete. The GroupName given at
 * construction scopes the new-style token and category queries, while the request-token and
 * access-token methods for MYOB ignore it. Saving new tokens writes a fresh record and then copies
 * the same credentials onto every stored record with the same organisation ID. Category checks
 * load the group's full list and filter it in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.External.Xero.Data;
using Xero.Api.Infrastructure.Interfaces;
using XeroNewTokens = ValsaVex.External.XeroNew.Data.XeroTokens;
using XeroNewTimeSheetCategories = ValsaVex.External.XeroNew.Data.XeroTimeSheetCategories;
using XeroOldTokens = ValsaVex.External.Xero.Data.XeroRequestTokens;
using XeroOldTokenAccess = ValsaVex.External.Xero.Data.XeroAccessTokens;
using ValsaVex.External.MYOBApi.Helpers;

namespace ValsaVex.External.Xero
{
    public class DbTokenRepository
    {
        /// <summary>
        /// Created once per repository instance, and every read in this class goes through it.
        /// </summary>
        private XeroDataManager dataManager;

        /// <summary>
        /// groupName is stored without checks, so a null or empty value is passed as is to every
        /// group-scoped query.
        /// </summary>
        public DbTokenRepository(string groupName)
        {
            dataManager = new XeroDataManager();
            GroupName = groupName;
        }

        public string GroupName { get; set; }

        #region OAuthInfo

        /// <summary>
        /// Maps the stored request-token row onto an OAuthInfo and returns null when there is none;
        /// the TokenSecret column holds the value returned as Secret, and the access and refresh
        /// tokens go into a nested OAuthToken.
        /// </summary>
        public OAuthInfo GetRequestTokenForMYOB()
        {
            var tokens = dataManager.GetRequestToken();
            if (tokens == null)
                return null;

            var info = new OAuthInfo()
            {
                RedirectUri = tokens.CallbackUrl,
                Key = tokens.ConsumerKey,
                Secret = tokens.TokenSecret,
                Token = new OAuthToken()
                {
                    AccessToken = tokens.Token,
                    RefreshToken = tokens.RefreshToken
                }
            };

            return info;
        }

        public void SaveRequestTokenForMYOB(OAuthInfo oauthInfo)
        {
            oauthInfo.ThrowIfNull<ArgumentNullException>("oauthInfo");
            // This mapping is the reverse of GetRequestTokenForMYOB, so the same five values come
            // back on a later read; oauthInfo.Token must be non-null because its members are read
            // directly.
            var tokens = new XeroOldTokens()
            {
                CallbackUrl = oauthInfo.RedirectUri,
                ConsumerKey = oauthInfo.Key,
                TokenSecret = oauthInfo.Secret,
                Token = oauthInfo.Token.AccessToken,
                RefreshToken = oauthInfo.Token.RefreshToken
            };            

            tokens.Save();
        }

        public void DeleteRequestTokenForMYOB()
        {
            XeroOldTokens tokens = new XeroOldTokens();
            tokens.Delete();
        }

        #endregion

        #region MYOB token management

        public void SaveAccessTokenForMYOB(XeroOldTokenAccess accessToken)
        {
            XeroOldTokenAccess tokens = new XeroOldTokenAccess();
            accessToken.Save();
        }


        /// <summary>
        /// Returns true only when a row matched the UID and Delete was called, so false means no
        /// match rather than a failed delete.
        /// </summary>
        public bool DeleteMYOBAccessTokenByCompanyUID(string companyUID)
        {
            bool status = false;
            XeroOldTokenAccess tokens = dataManager.GetAccessTokenByMYOBCompanyUID(companyUID);

            if (tokens != null)
            {
                tokens.Delete();
                status = true;
            }

            return status;
        }

        /// <summary>
        /// The data manager's list is passed through unchanged, so callers get null, not an empty
        /// list, when it returns null.
        /// </summary>
        public List<XeroOldTokenAccess> GetAllMYOBAccessTokens()
        {
            List<XeroOldTokenAccess> resultTokens = null;
            List<XeroOldTokenAccess> tokens = dataManager.GetMYOBAccessTokens();

            if (tokens != null)
            {
                resultTokens = tokens;
            }

            return resultTokens;
        }

        public XeroOldTokenAccess GetMYOBAccessTokenByCompanyUID(string companyUID)
        {
            return dataManager.GetAccessTokenByMYOBCompanyUID(companyUID);
        }

        #endregion


        #region New Xero Token Management

        /// <summary>
        /// DeleteXeroTokens removes a record only when its UserId equals GroupName, so token.UserId
        /// must carry the group name for this record to be deletable later.
        /// </summary>
        public void SaveXeroTokens(IToken token)
        {
            XeroNewTokens newTokens = new XeroNewTokens()
            {
                UserId = token.UserId,
                OrganisationId = token.OrganisationId,
                ConsumerKey = token.ConsumerKey,
                ConsumerSecret = token.ConsumerSecret,
                TokenKey = token.TokenKey,
                TokenSecret = token.TokenSecret,
                ExpiresAt = token.ExpiresAt,
                Session = token.Session,
                SessionExpiresAt = token.SessionExpiresAt
            };

            newTokens.Save();

            // Runs after the save so that every record sharing the organisation ID, including rows
            // saved under other groups, ends up with the same credentials and expiry times.
            UpdateXeroTokensByOrganisation(token);
        }

        public XeroNewTokens GetXeroTokens()
        {
            XeroNewTokens xeroTokens = dataManager.GetXeroTokensByGroupName(GroupName);
            if (xeroTokens == null)
                return null;

            return xeroTokens;
        }


        public void DeleteXeroTokens()
        {
            XeroNewTokens xeroTokens = dataManager.GetXeroTokensByGroupName(GroupName);

            // Deletes only a persisted row (ID not 0) whose UserId equals GroupName; a record
            // found by group name but holding a different UserId is left in place.
            if (xeroTokens != null && xeroTokens.ID != 0 && xeroTokens.UserId == GroupName)
                xeroTokens.Delete();
        }




        /// <summary>
        /// Each matching row has its credential, session and expiry fields overwritten and is saved
        /// one at a time, while UserId, OrganisationId and Organisation stay as they were; a null
        /// or empty result does nothing.
        /// </summary>
        public void UpdateXeroTokensByOrganisation(IToken token)
        {
            //update the old data with new token
            string organisationId = token.OrganisationId;

            List<XeroNewTokens> tokenList = dataManager.GetXeroTokensByOrganisationName(organisationId);
            if (tokenList != null && tokenList.Count > 0)
            {
                foreach (var item in tokenList)
                {
                    item.ConsumerKey = token.ConsumerKey;
                    item.ConsumerSecret = token.ConsumerSecret;
                    item.TokenKey = token.TokenKey;
                    item.TokenSecret = token.TokenSecret;
                    item.ExpiresAt = token.ExpiresAt;
                    item.Session = token.Session;
                    item.SessionExpiresAt = token.SessionExpiresAt;
                    item.Save();
                }
            }
        }

        /// <summary>
        /// Unlike UpdateXeroTokensByOrganisation, this changes only the current group's record, and
        /// it does nothing when that group has no record.
        /// </summary>
        public void UpdateXeroTokenOrganisation(string organisation)
        {
            XeroNewTokens xeroTokens = dataManager.GetXeroTokensByGroupName(GroupName);

            if (xeroTokens != null)
            {
                xeroTokens.Organisation = organisation;
                xeroTokens.Save();
            }
        }
        #endregion

        #region XeroTimeSheetCategories

        public List<XeroNewTimeSheetCategories> GetAllXeroTimeSheetCategories()
        {
            return dataManager.GetXeroTimeSheetCategoriesByGroupName(GroupName);
        }

        public void DeleteXeroTimeSheetCategory(string categoryName)
        {
            XeroNewTimeSheetCategories xeroTimeSheetCategories = dataManager.GetXeroTimeSheetCategoryByGroupNameAndCategory(GroupName, categoryName);
            // A match with ID 0 or below is not deleted.
            if (xeroTimeSheetCategories != null && xeroTimeSheetCategories.ID > 0)
            {
                xeroTimeSheetCategories.Delete();
            }
        }

        /// <summary>
        /// Returns true whenever Save returns without throwing.
        /// </summary>
        public bool InsertXeroTimeSheetCategories(XeroNewTimeSheetCategories newTimeSheetCategory)
        {
            XeroNewTimeSheetCategories test = new XeroNewTimeSheetCategories();
            newTimeSheetCategory.Save();

            return true;
        }

        /// <summary>
        /// A category counts as mapped only if the first row with that name that has a non-empty
        /// earnings rate ID and name also has a positive ID. For example, a row with EarningsRateID
        /// "" is skipped, and if the first qualifying row has ID 0 the result is false even when a
        /// later row has a positive ID.
        /// </summary>
        public bool IsXeroTimeSheetCategoryMapped(string categoryName)
        {
            XeroNewTimeSheetCategories foundMappingRow = GetAllXeroTimeSheetCategories()
                                                            .Where(x => x.TimeSheetCategory == categoryName
                                                                        && x.EarningsRateID != null
                                                                        && x.EarningsRateID != string.Empty
                                                                        && x.EarningsRateName != null
                                                                        && x.EarningsRateName != string.Empty).FirstOrDefault();
            if (foundMappingRow != null && foundMappingRow.ID > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Always returns true, whether or not any rows were found; IDs with no matching row are
        /// ignored.
        /// </summary>
        public bool DeleteXeroTimeSheetCategoriesByIDs(List<int> ids)
        {
            List<XeroNewTimeSheetCategories> rowsToBeDeleted = dataManager.GetXeroTimeSheetCategoriesByIDs(ids);

            if (rowsToBeDeleted != null && rowsToBeDeleted.Count > 0)
            {
                foreach (var item in rowsToBeDeleted)
                {
                    item.Delete();
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike the other lookups in this region, this one is not scoped by GroupName.
        /// </summary>
        public string GetEmployeeNameByXeroEmployeeID(string employeeID)
        {
            return dataManager.GetEmployeeNameByXeroEmployeeID(employeeID);
        }
        #endregion
    }
}
