/*
 * Runs database lookups for Xero integration data: access and request tokens, accounting groups,
 * account mappings, the newer token and timesheet-category tables, and sales reps. Each method
 * reads the inherited ClientContext, narrows it with predicate helpers and returns one row, a list
 * or a derived value. Single-row lookups use SingleOrDefault, which throws when more than one row
 * matches, or FirstOrDefault, which takes whichever row comes first; both give null on no match.
 * Most methods attach the queried context to the returned entities, so changes made to them can be
 * saved through that context.
 */
using ValsaVex.Data;
using System.Linq;
using ValsaVex.External.Xero.Data;
using ValsaVex.Accounts.Data;
using System.Collections.Generic;

namespace ValsaVex.External.Xero
{
    public class XeroDataManager : DataManager
    {
        /// <summary>
        /// Joins tokens to accounting groups on the token's SessionHandle and the group's
        /// XeroSession. A group therefore reaches a token only once its stored session handle
        /// equals a token's handle. Two tokens with that handle make SingleOrDefault throw.
        /// </summary>
        public XeroAccessTokens GetAccessTokenByGroupName(string name)
        {
            var context = ClientContext;

            var xeroAccessTokens = from d in context.XeroAccessTokens
                                   join g in context.XeroAccountingGroups on d.SessionHandle equals g.XeroSession
                                   where g.GroupName == name
                                   select
                                       d;

            var xeroAccessToken = xeroAccessTokens.SingleOrDefault();

            if (xeroAccessToken != null)
                xeroAccessToken.ClientContext = context;

            return xeroAccessToken;
        }

        /// <summary>
        /// Several rows may share an organisation name, so all are returned, each attached to the
        /// queried context.
        /// </summary>
        public IList<XeroAccessTokens> GetAccessTokensByOrganisationName(string name)
        {
            var context = ClientContext;

            var xeroAccessTokens = context.XeroAccessTokens.Where(XeroAccessTokensPredicate.OrganisationNameIs(name)).ToList();

            DataManagerExtension.SetClientContext(xeroAccessTokens, context);

            return xeroAccessTokens;
        }

        /// <summary>
        /// Returns every row carrying the token; XeroManager renames them all together.
        /// </summary>
        public IList<XeroAccessTokens> GetAccessTokensByToken(string token)
        {
            var context = ClientContext;

            var xeroAccessTokens = context.XeroAccessTokens.Where(XeroAccessTokensPredicate.TokenIs(token)).ToList();

            DataManagerExtension.SetClientContext(xeroAccessTokens, context);

            return xeroAccessTokens;
        }

        public XeroAccessTokens GetAccessTokenBySessionHandle(string sessionHandle)
        {
            var context = ClientContext;

            var xeroAccessTokens = ClientContext.XeroAccessTokens.Where(XeroAccessTokensPredicate.SessionHandleIs(sessionHandle)).SingleOrDefault();

            if (xeroAccessTokens != null)
                xeroAccessTokens.ClientContext = context;

            return xeroAccessTokens;
        }

        /// <summary>
        /// Matches on group and account name with no payment-group filter; more than one match
        /// throws.
        /// </summary>
        public XeroAccountMappings GetAccountMappingsByGroupNameAndAccount(string groupName, string name)
        {
            return ClientContext.XeroAccountMappings.Where(XeroAccountMappingsPredicate.GroupNameIs(groupName)).Where(XeroAccountMappingsPredicate.NameIs(name)).SingleOrDefault();
        }

        /// <summary>
        /// Same group and name filters plus the payment-group filter, but every match is returned
        /// instead of one.
        /// </summary>
        public IList<XeroAccountMappings> GetAccountMappingsByGroupNameAndPaymentName(string groupName, string paymentName)
        {
            return ClientContext.XeroAccountMappings.Where(XeroAccountMappingsPredicate.IsPaymentGroup()).Where(XeroAccountMappingsPredicate.GroupNameIs(groupName)).Where(XeroAccountMappingsPredicate.NameIs(paymentName)).ToList();
        }

        /// <summary>
        /// The added branch filter narrows the match to one expected row;
        /// XeroPaymentAccountMappingList calls this on a cache miss.
        /// </summary>
        public XeroAccountMappings GetAccountMappingsByGroupNameAndBranchNameAndPaymentName(string groupName, string branchName, string paymentName)
        {
            return ClientContext.XeroAccountMappings.Where(XeroAccountMappingsPredicate.IsPaymentGroup())
                .Where(XeroAccountMappingsPredicate.GroupNameIs(groupName))
                .Where(XeroAccountMappingsPredicate.BranchNameIs(branchName))
                .Where(XeroAccountMappingsPredicate.NameIs(paymentName))
                .SingleOrDefault();
        }

        public List<XeroAccountMappings> GetAllAccounMappingsByGroupName(string groupName)
        {
            return ClientContext.XeroAccountMappings.Where(XeroAccountMappingsPredicate.GroupNameIs(groupName)).ToList();
        }

        /// <summary>
        /// Gathers every payment mapping of the branch whatever its group; XeroManager deletes this
        /// whole set.
        /// </summary>
        public List<XeroAccountMappings> GetAllPaymentAccounMappingsByBranchName(string branchName)
        {
            return ClientContext.XeroAccountMappings.Where(XeroAccountMappingsPredicate.BranchNameIs(branchName))
                            .Where(XeroAccountMappingsPredicate.IsPaymentGroup())
                            .ToList();
        }

        public XeroAccountingGroups GetAccountingGroupsByGroupName(string name)
        {
            var xeroAccountingGroups =
                ClientContext.XeroAccountingGroups.Where(XeroAccountingGroupsPredicate.GroupNameIs(name)).SingleOrDefault();

            if (xeroAccountingGroups != null)
                xeroAccountingGroups.ClientContext = ClientContext;

            return xeroAccountingGroups;
        }

        /// <summary>
        /// Takes the first request-token row with no filter or ordering, so with several rows the
        /// database decides which comes back.
        /// </summary>
        public XeroRequestTokens GetRequestToken()
        {
            var context = ClientContext;

            var xeroRequestToken = context.XeroRequestTokens.FirstOrDefault();

            if (xeroRequestToken != null)
                xeroRequestToken.ClientContext = context;

            return xeroRequestToken;
        }

        /// <summary>
        /// True when at least one sales rep belongs to the named accounting group; no Xero table is
        /// consulted.
        /// </summary>
        public bool IsXeroGroupNameValid(string groupName)
        {
            return ClientContext.SalesRepLists.Where(SalesRepListsPredicate.AccountingGroupNameIs(groupName)).Count() > 0;
        }

        /// <summary>
        /// Matches tokens on their company UID column; several tokens with the same UID make
        /// SingleOrDefault throw.
        /// </summary>
        public XeroAccessTokens GetAccessTokenByMYOBCompanyUID(string companyUID)
        {
            var context = ClientContext;

            var xeroAccessTokens = ClientContext.XeroAccessTokens.Where(XeroAccessTokensPredicate.CompanyUIDIs(companyUID)).SingleOrDefault();

            if (xeroAccessTokens != null)
                xeroAccessTokens.ClientContext = context;

            return xeroAccessTokens;
        }

        /// <summary>
        /// Returns every token for which the CompanyUIDExists predicate holds.
        /// </summary>
        public List<XeroAccessTokens> GetMYOBAccessTokens()
        {
            var context = ClientContext;

            var xeroAccessTokens = context.XeroAccessTokens.Where(XeroAccessTokensPredicate.CompanyUIDExists()).ToList();

            DataManagerExtension.SetClientContext(xeroAccessTokens, context);

            return xeroAccessTokens;
        }

        #region New XeroAPI Methods

        /// <summary>
        /// Uses FirstOrDefault, so duplicate rows for one group return one of them instead of
        /// throwing.
        /// </summary>
        public XeroNew.Data.XeroTokens GetXeroTokensByGroupName(string groupName)
        {
            var context = ClientContext;

            var xeroTokens = context.XeroTokens.Where(XeroNew.Data.XeroTokensPredicate.GroupNameIs(groupName)).FirstOrDefault();

            if (xeroTokens != null)
                xeroTokens.ClientContext = context;

            return xeroTokens;
        }

        public List<XeroNew.Data.XeroTokens> GetXeroTokensByOrganisationName(string organisationName)
        {
            var context = ClientContext;

            var xeroTokens = context.XeroTokens.Where(XeroNew.Data.XeroTokensPredicate.OrganisationIs(organisationName)).ToList();

            DataManagerExtension.SetClientContext(xeroTokens, context);

            return xeroTokens;
        }

        public List<XeroNew.Data.XeroTimeSheetCategories> GetXeroTimeSheetCategoriesByGroupName(string groupName)
        {
            var context = ClientContext;

            var xeroTimeSheetCategories = context.XeroTimeSheetCategories.Where(XeroNew.Data.XeroTimeSheetCategoriesPredicate.GroupNameIs(groupName)).ToList();

            DataManagerExtension.SetClientContext(xeroTimeSheetCategories, context);

            return xeroTimeSheetCategories;
        }

        /// <summary>
        /// Narrows by group and then by category, returning the first match or null.
        /// </summary>
        public XeroNew.Data.XeroTimeSheetCategories GetXeroTimeSheetCategoryByGroupNameAndCategory(string groupName, string category)
        {
            var context = ClientContext;

            var xeroTimeSheetCategories = context.XeroTimeSheetCategories.Where(XeroNew.Data.XeroTimeSheetCategoriesPredicate.GroupNameIs(groupName)).Where(XeroNew.Data.XeroTimeSheetCategoriesPredicate.CategoryIs(category)).FirstOrDefault();

            if (xeroTimeSheetCategories != null)
                xeroTimeSheetCategories.ClientContext = context;

            return xeroTimeSheetCategories;
        }

        /// <summary>
        /// Loads the categories whose IDs appear in the list; IDs with no row are simply absent
        /// from the result.
        /// </summary>
        public List<XeroNew.Data.XeroTimeSheetCategories> GetXeroTimeSheetCategoriesByIDs(List<int> ids)
        {
            var context = ClientContext;

            var xeroTimeSheetCategories = context.XeroTimeSheetCategories.Where(XeroNew.Data.XeroTimeSheetCategoriesPredicate.IdsAre(ids)).ToList();

            DataManagerExtension.SetClientContext(xeroTimeSheetCategories, context);

            return xeroTimeSheetCategories;
        }

        /// <summary>
        /// Gives an empty string, not null, when no sales rep carries the employee ID; with
        /// duplicates the first rep found wins.
        /// </summary>
        public string GetEmployeeNameByXeroEmployeeID(string employeeID)
        {
            string employee = string.Empty;

            var salesrep = ClientContext.SalesRepLists
                        .Where(SalesRepListsPredicate.XeroEmployeeIDIs(employeeID))
                        .FirstOrDefault();

            if (salesrep != null)
            {
                employee = salesrep.Name;
            }

            return employee;
        }

        #endregion

    }
}
