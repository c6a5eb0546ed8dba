/*
 * Builds filters over WebUsers rows by id, by login code ignoring case, and by the timesheet-only
 * flag.
 */
using System.Linq.Expressions;

namespace ValsaVex.Security.Data
{
    using System;

    public class WebUsersPredicate
    {
        public static Expression<Func<WebUsers, bool>> IdIs(int id)
        {
            return d => d.Id == id;
        }

        public static Expression<Func<WebUsers, bool>> LoginCodeIs(string code)
        {
            // Lower-cases both sides, so "ABC1" matches "abc1".
            return d => d.LoginCode.ToLower() == code.ToLower();
        }

        public static Expression<Func<WebUsers, bool>> IsTimesheetOnly(bool isTimesheetOnly)
        {
            // The HasValue check means rows whose flag is null match neither true nor false.
            return d => d.IsTimesheetOnly.HasValue && d.IsTimesheetOnly == isTimesheetOnly;
        }
    }
}
