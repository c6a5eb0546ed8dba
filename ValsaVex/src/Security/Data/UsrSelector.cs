/*
 * Projects Usr rows into User objects inside the query, so only the listed columns are read.
 */
namespace ValsaVex.Security.Data
{
    using System;
    using System.Linq.Expressions;

    public class UsrSelector
    {
        public static Expression<Func<Usr, User>> GetUser()
        {
            // Renames the short column names: UId becomes Username, UTy becomes GroupName, LogTime
            // becomes LastLogin and LogoutUsr becomes IsAbleToLogoutUsers.
            return d => new User
            {
                Id = d.Id,
                Username = d.UId,
                Password = d.Psw,
                Firstname = d.FNa,
                Lastname = d.Sur,
                GroupName = d.UTy,
                LastLogin = d.LogTime,
                IsAbleToLogoutUsers = d.LogoutUsr
            };
        }
    }
}
