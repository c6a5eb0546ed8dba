/*
 * Counts and deletes rows of the UsrCookies table through a SecurityDataManager, scoping most
 * queries to one company code. That code comes from the constructor and defaults to the factory's
 * client connection name. Every operation builds its filter by passing UsrCookiesPredicate values
 * to the data manager. Counts run inside a no-lock transaction. Removals fetch the matching rows,
 * stage them with DeleteOnSubmit or DeleteAllOnSubmit, send them in one SubmitChanges and return
 * how many rows were staged.
 */
using ValsaVex.Db;
using ValsaVex.Security.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValsaVex.Security
{
    public class AuthTokenList : BusinessManager
    {
        private SecurityDataManager dataManager = null;

        /// <summary>
        /// Uses the factory's current client connection name as the company code, read once at
        /// construction, so changing the factory's name later does not change this instance's
        /// CompanyCode.
        /// </summary>
        public AuthTokenList()
            : this(DbFactory.Instance.ClientConnectionName)
        {
        }

        public AuthTokenList(string companyCode)
        {
            this.CompanyCode = companyCode;
            this.dataManager = new SecurityDataManager();
        }

        public string CompanyCode { get; set; }

        /// <summary>
        /// Forwards the context to the base manager and to the private data manager, so both work
        /// in the same client context.
        /// </summary>
        public override void ShareClientContext(CpContext clientContext)
        {
            base.ShareClientContext(clientContext);
            this.dataManager.ClientContext = clientContext;
        }

        /// <summary>
        /// Counts tokens of CompanyCode filtered by IsFromBypass(byPassToken), with the count query
        /// wrapped in a no-lock transaction.
        /// </summary>
        public int CountCompanyTokens(bool byPassToken = false)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.CountUsrCookiesByPredicates(
                    UsrCookiesPredicate.IsFromBypass(byPassToken),
                    UsrCookiesPredicate.CompanyCodeIs(this.CompanyCode));
            }
        }

        /// <summary>
        /// Applies the same two filters as CountCompanyTokens and adds IsAdditionalLicense.
        /// </summary>
        public int CountAdditionalCompanyTokens(bool byPassToken = false)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                return dataManager.CountUsrCookiesByPredicates(
                    UsrCookiesPredicate.IsFromBypass(byPassToken),
                    UsrCookiesPredicate.CompanyCodeIs(this.CompanyCode),
                    UsrCookiesPredicate.IsAdditionalLicense());
            }
        }

        /// <summary>
        /// Looks the token up by guid alone, without the CompanyCode filter, and returns whether a
        /// row was deleted. A null or empty guid throws ArgumentException, and SingleOrDefault
        /// throws if more than one row matches.
        /// </summary>
        public bool RemoveToken(string guid)
        {
            guid.ThrowIfNullOrEmpty<ArgumentException>("guid is null or empty");

            var token = this.dataManager
                .GetUsrCookiesByPredicates(UsrCookiesPredicate.GuidIs(guid))
                .SingleOrDefault();
            if (token == null)
            {
                return false;
            }

            this.dataManager.Context.UsrCookies.DeleteOnSubmit(token);
            this.dataManager.Context.SubmitChanges();

            return true;
        }

        /// <summary>
        /// Returns how many tokens were deleted. A null or empty list returns 0 without a query,
        /// and guids with no row are not counted: three guids of which two exist delete and return
        /// 2.
        /// </summary>
        public int RemoveTokens(IList<string> guids)
        {
            if (guids == null || guids.Count == 0)
            {
                return 0;
            }

            var tokens = this.dataManager.GetUsrCookiesByPredicates(UsrCookiesPredicate.GuidsAre(guids));
            if (tokens == null || tokens.Count <= 0)
            {
                return 0;
            }

            this.dataManager.Context.UsrCookies.DeleteAllOnSubmit(tokens);
            this.dataManager.Context.SubmitChanges();

            return tokens.Count;
        }

        /// <summary>
        /// Same flow as the string overload, for Guid values.
        /// </summary>
        public int RemoveTokens(IList<Guid> guids)
        {
            if (guids == null || guids.Count == 0)
            {
                return 0;
            }

            var tokens = this.dataManager.GetUsrCookiesByPredicates(UsrCookiesPredicate.GuidsAre(guids));
            if (tokens == null || tokens.Count <= 0)
            {
                return 0;
            }

            this.dataManager.Context.UsrCookies.DeleteAllOnSubmit(tokens);
            this.dataManager.Context.SubmitChanges();

            return tokens.Count;
        }

        /// <summary>
        /// Deletes this user's tokens within CompanyCode that pass the bypass filter and returns
        /// the count. A null or empty username throws instead of returning 0.
        /// </summary>
        public int RemoveUserTokens(string username, bool byPassToken = false)
        {
            username.ThrowIfNullOrEmpty<ArgumentException>("username is null or empty");

            var tokens = this.dataManager.GetUsrCookiesByPredicates(
                UsrCookiesPredicate.CompanyCodeIs(this.CompanyCode),
                UsrCookiesPredicate.UsernameIs(username),
                UsrCookiesPredicate.IsFromBypass(byPassToken));
            if (tokens == null || tokens.Count <= 0)
            {
                return 0;
            }

            this.dataManager.Context.UsrCookies.DeleteAllOnSubmit(tokens);
            this.dataManager.Context.SubmitChanges();

            return tokens.Count;
        }

        /// <summary>
        /// Unlike RemoveTokens, a null list throws ArgumentNullException. An empty list returns 0
        /// before any query is built.
        /// </summary>
        public int RemoveUserTokens(IList<string> usernames, bool byPassToken = false)
        {
            usernames.ThrowIfNull<ArgumentNullException>("usernames");

            if (usernames.Count == 0)
            {
                return 0;
            }

            var tokens = this.dataManager.GetUsrCookiesByPredicates(
                UsrCookiesPredicate.CompanyCodeIs(this.CompanyCode),
                UsrCookiesPredicate.UsernameAre(usernames),
                UsrCookiesPredicate.IsFromBypass(byPassToken));
            if (tokens == null || tokens.Count <= 0)
            {
                return 0;
            }

            this.dataManager.Context.UsrCookies.DeleteAllOnSubmit(tokens);
            this.dataManager.Context.SubmitChanges();

            return tokens.Count;
        }
    }
}
