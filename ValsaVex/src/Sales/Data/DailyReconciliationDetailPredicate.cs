/*
 * Builds expression filters over DailyReconciliationDetails rows by MasterCode, by Code, or by
 * both, for use in LINQ queries.
 */
using System;
using System.Linq.Expressions;

namespace ValsaVex.Sales.Data
{
    /// <summary>
    /// This is predicate for daily reconciliation details table
    /// </summary>
    public class DailyReconciliationDetailPredicate
    {
        public static Expression<Func<DailyReconciliationDetails, bool>> isMasterCodeExists(int masterCode)
        {
            return (i => i.MasterCode == masterCode);
        }

        public static Expression<Func<DailyReconciliationDetails, bool>> isCodeExists(int recordid)
        {
            return (k => k.Code == recordid);
        }

        /// <summary>
        /// Matches only when the detail Code also belongs to the given master. A Code that belongs
        /// to another master yields no row.
        /// </summary>
        public static Expression<Func<DailyReconciliationDetails, bool>> isMasterCodeAndDSetailCodeExists(int mastercode,int detailscode)
        {
            return (o => o.Code == detailscode && o.MasterCode == mastercode);
        }
    }
}
