/*
 * Supplies LINQ filters over PropertyCategory rows by name, id or id list, active flag and
 * modification time. Name filtering comes in two forms: a case-insensitive equality test and a SQL
 * LIKE pattern match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValsaVex.Maintenance.Data
{
    public class PropertyCategoryPredicate
    {
        public static System.Linq.Expressions.Expression<Func<PropertyCategory, bool>> IsCategoryNameExists(string categoryName)
        {
            // Lowers both sides but trims neither, so spaces around the name must match exactly.
            return o => (o.ShortName.ToLower() == categoryName.ToLower());
        }
        public static System.Linq.Expressions.Expression<Func<PropertyCategory, bool>> IsIdIn(int categoryid)
        {
            return j => (j.Code == categoryid);
        }
        public static System.Linq.Expressions.Expression<Func<PropertyCategory, bool>> iSActive(bool activeflag)
        {
            return l => (l.Active == activeflag);
        }
        public static System.Linq.Expressions.Expression<Func<PropertyCategory, bool>> IsPropertyNameExists(string propertyname)
        {
            // SqlMethods.Like only works when the query is translated to SQL. Here propertyname is
            // a LIKE pattern, so "%net%" matches any name containing "net".
            return o => (System.Data.Linq.SqlClient.SqlMethods.Like(o.ShortName, propertyname));
        }
        public static System.Linq.Expressions.Expression<Func<PropertyCategory, bool>> IsIdListExists(List<int> idlist)
        {
            // The list's Contains is sent to the database as an IN list of the given ids.
            return u => (idlist.Contains(u.Code));
        }
        public static System.Linq.Expressions.Expression<Func<PropertyCategory, bool>> isLastModifiedDateGreate(DateTime lastupdateddate)
        {
            return o => (o.ModifiedDate >= lastupdateddate);
        }
        public static System.Linq.Expressions.Expression<Func<PropertyCategory, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            // Same comparison as in PayTypesPredicate: the stored offset is dropped and its clock
            // fields are read as UTC before comparing with the argument.
            return o => (new DateTimeOffset(o.ModifiedDateUTC.Year, o.ModifiedDateUTC.Month, o.ModifiedDateUTC.Day, o.ModifiedDateUTC.Hour, o.ModifiedDateUTC.Minute, o.ModifiedDateUTC.Second, o.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= systemctiondateutc);
        }
    }
}
