/*
 * Builds filters over UsrCookies rows for use in LINQ queries. Inputs that need parsing or
 * trimming are handled when the filter is built, so bad GUID text fails at that point rather than
 * when the query runs. Column values are trimmed inside the expression where spacing in stored
 * data must be ignored.
 */
namespace ValsaVex.Security.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    public class UsrCookiesPredicate
    {
        public static Expression<Func<UsrCookies, bool>> GuidIs(string guidText)
        {
            // Guid.Parse runs now, not inside the query, so null or malformed text throws before
            // any database access.
            Guid guid = Guid.Parse(guidText);
            return d => d.UsrCookieGuid == guid;
        }

        public static Expression<Func<UsrCookies, bool>> IsAdditionalLicense()
        {
            // A null group name is replaced with an empty string before trimming. For example,
            // null or "   " gives length 0 and fails the test, while " Extra " passes.
            return d => (d.LicenseGroupName ?? "").Trim().Length > 0;
        }

        public static Expression<Func<UsrCookies, bool>> GuidsAre(IEnumerable<string> guidList)
        {
            // ToList forces every string to be parsed immediately, so a single bad entry throws
            // here. The expression then captures the finished Guid list.
            var guids = guidList.ToList().ConvertAll<Guid>(d => Guid.Parse(d));
            return d => guids.Contains(d.UsrCookieGuid);
        }

        public static Expression<Func<UsrCookies, bool>> GuidsAre(IEnumerable<Guid> guidList)
        {
            return d => guidList.Contains(d.UsrCookieGuid);
        }

        public static Expression<Func<UsrCookies, bool>> CompanyCodeIs(string code)
        {
            // Only the stored code is trimmed, so the caller passes a code without surrounding
            // spaces.
            return d => d.PsCode.Trim() == code;
        }

        public static Expression<Func<UsrCookies, bool>> IsLicenseGroupExists(string lcgroupname)
        {
            return a => a.LicenseGroupName.Trim() == lcgroupname;
        }

        public static Expression<Func<UsrCookies, bool>> UsernameIs(string username)
        {
            if (username != null) username = username.Trim();
            // Both sides are trimmed, so " bob " matches a stored "bob  ".
            return d => d.PsUser.Trim() == username;
        }

        public static Expression<Func<UsrCookies, bool>> UsernameAre(IEnumerable<string> usernames)
        {
            // The user names are matched exactly, with no trimming on either side.
            return d => usernames.Contains(d.PsUser);
        }

        public static Expression<Func<UsrCookies, bool>> IsFromBypass(bool toggle = true)
        {
            // With toggle true a row counts when the bypass flag is true or SystemUser has
            // non-blank text. With toggle false the flag must be false and SystemUser must be null
            // or only whitespace. For example, a SystemUser of "  " counts as blank.
            if (toggle)
                return d => d.IsBypassLoggedIn == true || (d.SystemUser != null && d.SystemUser.Trim() != "");
            else
                return d => d.IsBypassLoggedIn == false && (d.SystemUser == null || d.SystemUser.Trim() == "");
        }
    }
}
