/*
 * Builds filters over XeroTimeSheetCategories. They compare with == exactly, with no trimming or
 * lower-casing.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ValsaVex.External.XeroNew.Data
{
    public class XeroTimeSheetCategoriesPredicate
    {
        public static Expression<Func<XeroTimeSheetCategories, bool>> GroupNameIs(string groupName)
        {
            return d => d.GroupName == groupName;
        }
        public static Expression<Func<XeroTimeSheetCategories, bool>> CategoryIs(string category)
        {
            return d => d.TimeSheetCategory == category;
        }
        public static Expression<Func<XeroTimeSheetCategories, bool>> IdsAre(List<int> ids)
        {
            // The list is captured inside the expression and checked as a set of IDs, so an empty
            // list matches no row.
            return d => ids.Contains(d.ID);
        }

        public static Expression<Func<XeroTimeSheetCategories, bool>> EariningRateIDIs(string earninigRateID)
        {
            return d => d.EarningsRateID == earninigRateID;
        }
        
    }
}
