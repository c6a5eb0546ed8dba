/*
 * Builds filters over XeroAccessTokens rows. Each is returned as an Expression so a LINQ provider
 * can translate it into a query instead of running it in memory.
 */
using System.Linq.Expressions;

namespace ValsaVex.External.Xero.Data
{
    public class XeroAccessTokensPredicate
    {
        public static Expression<System.Func<XeroAccessTokens, bool>> OrganisationNameIs(string name)
        {
            // Both sides are trimmed: the argument here, and the stored organisation name inside
            // the expression. So " Shop " matches "Shop", and a null name stays null.
            if (name != null)
                name = name.Trim();
            return d => d.XeroOrganisation.Trim() == name;
        }
        public static Expression<System.Func<XeroAccessTokens, bool>> SessionHandleIs(string handle)
        {
            return d => d.SessionHandle == handle;
        }
        public static Expression<System.Func<XeroAccessTokens, bool>> TokenIs(string token)
        {
            return d => d.Token == token;
        }
        public static Expression<System.Func<XeroAccessTokens, bool>> CompanyUIDIs(string companyUID)
        {
            return d => d.CompanyUID == companyUID;
        }
        public static Expression<System.Func<XeroAccessTokens, bool>> CompanyUIDExists()
        {
            // Null and empty both count as missing, but a UID of only spaces still passes.
            return d => d.CompanyUID != null && d.CompanyUID != "";
        }
    }
}
