/*
 * Supplies a projection that selects only the PsUser user name from UsrCookies rows.
 */
namespace ValsaVex.Security.Data
{
    using System;
    using System.Linq.Expressions;

    public class UsrCookiesSelector
    {
        public static Expression<Func<UsrCookies, string>> GetUsername()
        {
            return d => d.PsUser;
        }
    }
}
