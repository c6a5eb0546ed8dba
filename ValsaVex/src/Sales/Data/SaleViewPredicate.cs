using System;
using System.Linq.Expressions;
using ValsaVex.Db;
using ValsaVex.Sales.Data;
using ValsaVex.CardFile.Data;

namespace ValsaVex.Sales.Data
{
    public static class SaleViewPredicate
    {
        /// <summary>
        /// Select Sales made between 2 dates predicate
        /// </summary>
        /// <param name="startdate">userEnteredStart</param>
        /// <param name="endate">userEnteredEnd</param>
        /// <returns>a predicate</returns>
        public static Expression<Func<SaleView, bool>> Saledatebetween(DateTime startdate, DateTime endate)
        {
            // Both bounds are inclusive, and rows without a SaleDate never match. An endate at
            // midnight leaves out sales made later that day.
            return o => o.SaleDate.HasValue && (o.SaleDate.Value >= startdate && o.SaleDate.Value <= endate);
        }

        /// <summary>
        /// SaleView Predicate for Accessories
        /// </summary>
        public static Expression<Func<SaleView, bool>> IsAccessories(bool accessories)
        {
            return l => l.AccSale == accessories;
        }
    }
}
