/*
 * Builds reusable LINQ expressions for filtering log entries by date range, and optionally by
 * user, so the filter runs in SQL.
 */
using System;
using System.Data.SqlClient;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using System.Data.Linq.SqlClient;

namespace ValsaVex.Security.Data
{
    public class LogFilePredicate
    {
        public static Expression<Func<LogFile, bool>> BetweenActivityDates(DateTime startdate, DateTime enddate)
        {
            // Both ends of the range are inclusive.
            return i => i.EntryDate >= startdate && i.EntryDate <= enddate;
        }

        public static Expression<Func<LogFile, bool>> ByUserAndBetweenActivityDates(string username, DateTime startdate, DateTime enddate)
        {
            // SqlMethods.Like becomes SQL LIKE, so % and _ in username act as wildcards. It works
            // only inside a query sent to the database, not in memory.
            return o => SqlMethods.Like(o.User, username) && (o.EntryDate >= startdate && o.EntryDate <= enddate);
        }
    }
}
