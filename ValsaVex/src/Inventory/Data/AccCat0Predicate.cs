using System;
using ValsaVex.Maintenance.Data;
using System.Linq.Expressions;

namespace ValsaVex.Inventory.Data
{
    //constraints that applies to AccCat0's "Predicate<T>" 
    //instead of expression directly using the LINQ DataContext
    class AccCat0Predicate
    {
        /// <summary>
        /// Exact, case-insensitive match on Description; categoryName is lowercased when the query
        /// runs, so a null argument throws then.
        /// </summary>
        public static Expression<Func<AccCat0, bool>> IsCategoryAvailable(string categoryName)
        {
            return (h => h.Description.ToLower() == categoryName.ToLower());
        }

        public static Expression<Func<AccCat0, bool>> IsCategoryIdAvailable(int id)
        {
            return (i => i.ID == id);
        }
    }
}
