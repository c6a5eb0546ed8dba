/*
 * Projects a display name for a Stocks row: PhType when it is non-blank, otherwise AccType.
 */
using System;
using System.Linq.Expressions;

namespace ValsaVex.Inventory.Data
{
    public class StocksSelector
    {
        public static Expression<Func<Stocks, string>> GetName()
        {
            return (e => e.PhType != null && e.PhType.Trim() != "" ? e.PhType : e.AccType);
        }
    }
}
