/*
 * Performs write operations on Xero integration data: deleting or renaming access tokens, changing
 * a group's session handle and clearing a branch's payment mappings. Each method rejects null or
 * empty string arguments, loads rows through its own XeroDataManager and reports through its
 * return value whether anything changed or how many rows went, rather than throwing when nothing
 * matches.
 */
using System;
using System.Linq;
using ValsaVex.External.Xero.Data;
using ValsaVex.Internal;
using ValsaVex.Data;
using System.Data.SqlClient;

namespace ValsaVex.External.Xero
{
    public class XeroManager : BusinessManager
    {
        private XeroDataManager dataManager;

        public XeroManager()
        {
            dataManager = new XeroDataManager();
        }

        /// <summary>
        /// Returns how many tokens were deleted; with none found it returns 0 and submits nothing.
        /// </summary>
        public int DeleteOrganisationAccessTokens(string organisationName)
        {
            organisationName.ThrowIfNullOrEmpty<ArgumentException>("organisationName is null or empty");

            var xeroAccessTokens = dataManager.GetAccessTokensByOrganisationName(organisationName);

            if (xeroAccessTokens == null || xeroAccessTokens.Count <= 0)
                return 0;

            // Deletes are only queued here; the SubmitChanges below writes them in one batch.
            dataManager.ClientContext.XeroAccessTokens.DeleteAllOnSubmit(xeroAccessTokens);

            dataManager.ClientContext.SubmitChanges();

            return xeroAccessTokens.Count;
        }

        /// <summary>
        /// Gives an empty string when no token is reachable through the group's session handle.
        /// </summary>
        public string GetGroupOrganisationName(string groupName)
        {
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");

            var xeroAccessTokens = dataManager.GetAccessTokenByGroupName(groupName);

            if (xeroAccessTokens == null)
                return string.Empty;

            return xeroAccessTokens.XeroOrganisation;
        }

        public bool UpdateAccessTokenOrganisationName(string token, string organisationName)
        {
            token.ThrowIfNullOrEmpty<ArgumentException>("token is null or empty");

            organisationName.ThrowIfNullOrEmpty<ArgumentException>("organisationName is null or empty");

            var xeroAccessTokens = dataManager.GetAccessTokensByToken(token);

            if (xeroAccessTokens == null || xeroAccessTokens.Count <= 0)
                return false;

            // Every row sharing the token is renamed, then a single SubmitChanges saves them
            // together.
            foreach (var item in xeroAccessTokens)
            {
                item.XeroOrganisation = organisationName;
            }

            dataManager.ClientContext.SubmitChanges();

            return true;
        }

        public bool UpdateGroupSessionHandle(string groupName, string sessionHandle)
        {
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");

            sessionHandle.ThrowIfNullOrEmpty<ArgumentException>("sessionHandle is null or empty");

            var xeroAccountingGroup = dataManager.GetAccountingGroupsByGroupName(groupName);

            if (xeroAccountingGroup == null)
                return false;

            // GetAccountingGroupsByGroupName's sibling lookup GetAccessTokenByGroupName joins on
            // this value, so it decides which token the group resolves to.
            xeroAccountingGroup.XeroSession = sessionHandle;

            // Saved through the entity itself, which carries the context the lookup attached to
            // it.
            xeroAccountingGroup.Save();

            return true;
        }

        public ValsaVex.Accounts.Data.XeroAccountingGroups GetXeroAccountingGroupByName(string groupName)
        {
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");
            
            return dataManager.GetAccountingGroupsByGroupName(groupName);
        }

        /// <summary>
        /// Removes all payment mappings of the branch across groups and returns the count removed,
        /// 0 if none.
        /// </summary>
        public int DeleteXeroAccountMappingPaymentsForBranch(string branchName)
        {
            branchName.ThrowIfNullOrEmpty<ArgumentException>("Branch name is null or empty");

            var xeroAccountMappings = dataManager.GetAllPaymentAccounMappingsByBranchName(branchName);

            if (xeroAccountMappings == null || xeroAccountMappings.Count <= 0)
                return 0;

            dataManager.ClientContext.XeroAccountMappings.DeleteAllOnSubmit(xeroAccountMappings);

            dataManager.ClientContext.SubmitChanges();

            return xeroAccountMappings.Count;
        }
    }
}
