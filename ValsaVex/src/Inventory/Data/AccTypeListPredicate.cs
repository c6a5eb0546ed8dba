/*
 * Builds filter expressions over AccTypeList rows. Each static method returns an expression tree
 * rather than a delegate, so it can be passed to Where on a queryable and translated by the LINQ
 * provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ValsaVex.Inventory.Data
{
    //constraints that applies to AccTypeList's "Predicate<T>" 
    //instead of expression directly using the LINQ DataContext
    public class AccTypeListPredicate
    {
        public static Expression<Func<AccTypeList, bool>> IdsAreNot(IEnumerable<int> ids)
        {
            return (d => !ids.Contains(d.Id));
        }

        public static Expression<Func<AccTypeList, bool>> isExtraGropNameExists(string extragroupname)
        {
            return (o => o.ExtraGroupName.ToLower() == extragroupname.ToLower());
        }

        public static Expression<Func<AccTypeList, bool>> IsTypeExists(string typename)
        {               
            var typenamelower = typename.ToLower();
            return (r => r.Type.ToLower().Contains(typenamelower));
        }


        public static Expression<Func<AccTypeList, bool>> IsBundle(bool toggle = true)
        {
            if(toggle)
                return (d => d.OverrideRefProductGroup == true && d.IsBundle == true);

            // && binds tighter than ||, so this matches (override and not bundle) or no override
            // at all. A row with OverrideRefProductGroup false and IsBundle true therefore matches
            // here, not in the true branch.
            return (d => d.OverrideRefProductGroup == true && d.IsBundle == false || d.OverrideRefProductGroup == false);
        }

        public static Expression<Func<AccTypeList, bool>> IsBarcodeExist(string barcode)
        {
            return (u => u.AccBarcode == barcode.Trim());
        }

        public static Expression<Func<AccTypeList, bool>> isCodeExist(int code)
        {
            return (l => l.Id == code);
        }
        public static Expression<Func<AccTypeList, bool>> isCreatedDateGreaterUTC(DateTimeOffset sysntemactiondateutc)
        {
            // Rebuilds ModifiedDateUTC field by field with a zero offset. A stored 10:00 then
            // equals an argument of 11:00 +01:00, and with >= it matches.
            return (k => 
                new DateTimeOffset(k.ModifiedDateUTC.Year, k.ModifiedDateUTC.Month, k.ModifiedDateUTC.Day, k.ModifiedDateUTC.Hour, k.ModifiedDateUTC.Minute, k.ModifiedDateUTC.Second, k.ModifiedDateUTC.Millisecond, TimeSpan.Zero)
                        >= sysntemactiondateutc );
        }
    }
}
