/*
 * Builds filter expressions over Usr rows by id, active flag, user name, password and group name.
 * These are meant to be combined in LINQ queries.
 */
namespace ValsaVex.Security.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data.Linq.SqlClient;
    using System.Linq;
    using System.Linq.Expressions;

    public class UsrPredicate
    {
        public static Expression<Func<Usr, bool>> IdIs(int id)
        {
            return d => d.Id == id;
        }
        
        public static Expression<Func<Usr, bool>> IsActive(bool isactive)
        {
            return o => o.UserActive == isactive;
        }
        
        public static Expression<Func<Usr, bool>> IsActive()
        {
            // Gives the same result as IsActive(true).
            return l => l.UserActive == true;
        }

        public static Expression<Func<Usr, bool>> UsernameIs(string username)
        {
            if (username != null) username = username.Trim();
            // Both sides are trimmed, so padded stored user names still match.
            return d => d.UId.Trim() == username;
        }

        public static Expression<Func<Usr, bool>> UsernamesAre(IEnumerable<string> usernames)
        {
            // The user names are matched exactly, without trimming.
            return d => usernames.Contains(d.UId);
        }
        public static Expression<Func<Usr, bool>> PasswordIs(string password)
        {
            return d => d.Psw == password;
        }

        public static Expression<Func<Usr, bool>> IsGroupExists(string groupname)
        {
            // Lower-cases both sides, so "Admin" matches "ADMIN".
            return l => l.UTy.ToLower() == groupname.ToLower();
        }
    }
}
