/*
 * Builds filter expressions over RefProductGroup rows. The name checks lower the search text once
 * before building the lambda, so only the column side is lowered per row.
 */
using System;
using System.Linq.Expressions;

namespace ValsaVex.Inventory.Data
{
    public class RefProductGroupPredicate
    {
        public static Expression<Func<RefProductGroup, bool>> IsBundle(bool toggle = true) {
            return (d => d.IsBundle == toggle);
        }

        public static Expression<Func<RefProductGroup,bool>> IsCatZeroExists(string categoryZero)
        {
            var vcataloguename = categoryZero.ToLower();
            return (m => m.Cat0.ToLower() == vcataloguename);
        }

        public static Expression<Func<RefProductGroup,bool>> IsGroupExists(string groupname)
        {
            var vgroupname = groupname.ToLower();
            return (m => m.ProdGroup.ToLower() == vgroupname );
        }


        public static Expression<Func<RefProductGroup,bool>> IsDateModifiedGreaterthan(DateTime? datemodified)
        {
            // The caller must pass a date that has a value. Value is read inside the tree, so a
            // missing value fails when the query runs, not when this method returns.
            return (o => o.ModifiedDate > datemodified.Value);
        }
        public static Expression<Func<RefProductGroup, bool>> isCreatedDateGreaterUTC(DateTimeOffset sysntemactiondateutc)
        {
            // Uses strict >, unlike the >= in AccTypeListPredicate, so a row modified at exactly
            // the argument instant is excluded.
            return (i => new DateTimeOffset(i.ModifiedDateUTC.Year, i.ModifiedDateUTC.Month, i.ModifiedDateUTC.Day, i.ModifiedDateUTC.Hour, i.ModifiedDateUTC.Minute, i.ModifiedDateUTC.Second, i.ModifiedDateUTC.Millisecond, TimeSpan.Zero) > sysntemactiondateutc);
        }
    }
}
