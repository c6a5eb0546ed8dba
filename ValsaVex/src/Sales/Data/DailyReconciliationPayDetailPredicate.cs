/*
 * Supplies a filter that selects the DailyReconciliationPayDetails row with a given primary key
 * Code, so it matches at most one row.
 */
using System;
using System.Linq.Expressions;

namespace ValsaVex.Sales.Data
{
    /// <summary>
    /// predicate for DailyReconcilliationPayDetails Linq queries
    /// </summary>
    internal class DailyReconciliationPayDetailPredicate
    {
        public static Expression<Func<DailyReconciliationPayDetails, bool>> isCode(int detailcode)
        {
            return (o => o.Code == detailcode);
        }
    }
}
