using System;
using System.Linq;
using ValsaVex.Security.Data;
using ValsaVex.Db;
using ValsaVex.External.Xero.Data;

namespace ValsaVex.Accounts
{
    /// <summary>
    /// Data access for the account mappings used in accounting export. Queries go through
    /// ClientContext.
    /// </summary>
    public class AccountingDataManager : DataManager
    {
        #region Constructors

        public AccountingDataManager()
            : base()
        { }

        /// <summary>
        /// The user name is handed to DataManager; the parameterless constructor leaves it to the
        /// base default.
        /// </summary>
        public AccountingDataManager(string username)
            : base(username)
        { }

        #endregion

        /// <summary>
        /// Counts all Xero Account Mapping records that match the predicates given.
        /// </summary>
        /// <param name="predicates">Predicates to filter by</param>
        /// <returns>Number of matching records. Will always be 0 or greater.</returns>
        public int CountAccountMappingsByPredicates(params System.Linq.Expressions.Expression<Func<XeroAccountMappings, bool>>[] predicates)
        {
            return ClientContext.XeroAccountMappings.Where(predicates).Count();
        }
    }
}
