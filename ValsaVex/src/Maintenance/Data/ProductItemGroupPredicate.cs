/*
 * Builds LINQ to SQL filter expressions over ProductItemGroup rows. Keys are matched exactly, and
 * group names are matched without regard to case by lower-casing both sides. The date filters keep
 * rows changed at or after a given time.
 */
namespace ValsaVex.Maintenance.Data
{
    using System;
    using System.Linq.Expressions;
    public class ProductItemGroupPredicate
    {
        //Check the Last Modified Date..
        public static Expression<Func<ProductItemGroup, bool>> isLastModifiedDateGreater(DateTime modifieddate)
        {
            // Rows with a null LastUpdated are excluded.
            return i => i.LastUpdated >= modifieddate;
        }

        //Check the Modified Date in UTC
        public static Expression<Func<ProductItemGroup, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            // The stored offset and the sub-millisecond digits are dropped before the comparison.
            return l => new DateTimeOffset(l.ModifiedDateUTC.Year,
                              l.ModifiedDateUTC.Month,
                              l.ModifiedDateUTC.Day,
                              l.ModifiedDateUTC.Hour,
                              l.ModifiedDateUTC.Minute,
                              l.ModifiedDateUTC.Second,
                              l.ModifiedDateUTC.Millisecond, new TimeSpan(0L)) >= systemctiondateutc;
        }


        //Predicate for Check Group Code is Exists.
        public static Expression<Func<ProductItemGroup, bool>> IsCode(int code)
        {
            return i => i.Code == code;
        }

        //Check the GroupName is Exists or not.
        public static Expression<Func<ProductItemGroup, bool>> IsGroupname(string groupname)
        {
            return i => i.GroupName.ToLower() == groupname.ToLower();
        }

        //Check the GroupName And Code is Exists or not.
        public static Expression<Func<ProductItemGroup, bool>> IsGroupNameandID(int code, string groupname)
        {
            return o => o.Code == code &&
                        o.GroupName.ToLower() == groupname.ToLower();
        }

        /// <summary>
        /// Matches a group that has the given name under any other key, so a group keeping its own
        /// name does not match itself. For example, with group 5 named Sauces and group 7 named
        /// SAUCES, the call (5, "sauces") matches only group 7.
        /// </summary>
        public static Expression<Func<ProductItemGroup, bool>> IsGroupNameExistsExceptID(int groupid,string groupname)
        {
            return p => p.Code != groupid && p.GroupName.ToLower() == groupname.ToLower();
        }
    }
}
