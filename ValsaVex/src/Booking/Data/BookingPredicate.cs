/*
 * Builds LINQ expression trees over TblResourceHeader and TblResource for use as query filters.
 * Because they are expressions rather than delegates, LINQ to SQL can translate them into SQL, and
 * the captured arguments become query values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq.SqlClient;
using System.Linq.Expressions;


namespace ValsaVex.Booking.Data
{
    public static class BookingPredicate
    {
        public static Expression<Func<TblResourceHeader, bool>> IsHeaderExistByName(string resourceheadername)
        {
            // Both sides are lower-cased, so "Rooms" matches "rooms".
            return k => k.ResourceHeaderName.ToLower() == resourceheadername.ToLower();
        }
        public static Expression<Func<TblResource, bool>> HeaderId(int headercode)
        {
            return (i => i.ResourceCatID == headercode);
        }

        public static Expression<Func<TblResource, bool>> IsCatNameExists(string categoryName)
        {
            // SqlMethods.Like runs only when LINQ to SQL translates it into SQL LIKE. The argument
            // is the pattern, so % and _ inside it act as wildcards.
            return k => SqlMethods.Like(k.ResourceName, categoryName);
        }
        public static Expression<Func<TblResource, bool>> IsResourceIdListExists(List<int> itemidlist)
        {
            // Contains on a captured list translates to SQL IN over the list's values; IsIdsExists
            // builds the same filter.
            return o => itemidlist.Contains(o.ResourceID);
        }
        public static Expression<Func<TblResource, bool>> IsIdsExists(List<int> listofItemcodes)
        {
            return m => listofItemcodes.Contains(m.ResourceID);
        }
        public static Expression<Func<TblResource, bool>> IsResourceIdNotExists(List<int> listofids)
        {
            // Negated Contains gives NOT IN, keeping items whose ID is absent from the list.
            return z => !listofids.Contains(z.ResourceID);
        }

        /// <summary>
        /// Keeps headers updated at or after the date. A null LastUpdated fails the SQL comparison,
        /// so such rows are left out.
        /// </summary>
        public static Expression<Func<TblResourceHeader, bool>> IsModifiedDateless(DateTime requestdate)
        { return j => j.LastUpdated >= requestdate; }

        public static Expression<Func<TblResourceHeader, bool>> isModifieddateGreaterResourceHeaderUTC(DateTimeOffset requesteddateutc)
        {
            // Rebuilds ModifiedDateUTC from its clock parts with a zero offset, dropping the
            // stored offset and any ticks below a millisecond. For example, 10:00 +02:00 is
            // compared as 10:00 UTC.
            return o => new DateTimeOffset(o.ModifiedDateUTC.Year, o.ModifiedDateUTC.Month, o.ModifiedDateUTC.Day, o.ModifiedDateUTC.Hour, o.ModifiedDateUTC.Minute, o.ModifiedDateUTC.Second, o.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= requesteddateutc;
        }
        public static Expression<Func<TblResource, bool>> isModifieddateGreaterResourceUTC(DateTimeOffset requesteddateutc)
        {
            return o => new DateTimeOffset(o.ModifiedDateUTC.Year, o.ModifiedDateUTC.Month, o.ModifiedDateUTC.Day, o.ModifiedDateUTC.Hour, o.ModifiedDateUTC.Minute, o.ModifiedDateUTC.Second, o.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= requesteddateutc;
        }
        public static Expression<Func<TblResource, bool>> isResourceItemModifiedDateLess(DateTime requestdate)
        {
            return i => i.LastUpdated >= requestdate;
        }
        public static Expression<Func<TblResourceHeader, bool>> IsHeaderExistById(int recordcode)
        {
            return k => k.ResoruceHeaderID == recordcode;
        }
    }
}
