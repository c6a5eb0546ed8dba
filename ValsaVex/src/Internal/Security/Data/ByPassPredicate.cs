/*
 * Builds expression predicates over ByPass that LINQ providers can turn into query filters.
 */
using System;
using System.Linq.Expressions;
using ValsaVex.Web;


namespace ValsaVex.Internal.Security.Data
{
    public class ByPassPredicate
    {
        /// <summary>
        /// predicate to use in where clause via username
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public static Expression<Func<ByPass, bool>> IsUserNameMatch(string username)
        {
            // Both sides are trimmed and lower-cased, so "  Admin " matches a stored "admin"; a
            // blank username is left unchanged and compared as given.
            if (!(string.IsNullOrWhiteSpace(username)))
            {
                username = username.Trim().ToLower();
            }
            return j => j.Username.Trim().ToLower().Equals(username);
        }

        public static Expression<Func<ByPass, bool>> IsUseridExists(string userid)
        {
            // Guid.Parse throws for a null or malformed userid when the predicate is built, before
            // any query runs.
            Guid guidobj = Guid.Parse(userid);
            return l => l.UserID == guidobj;

        }

    }
}
