/*
 * Builds filters over XeroAccountMappings that compare names case-insensitively, by lower-casing
 * both the argument and the stored column.
 */
using System.Linq.Expressions;

namespace ValsaVex.External.Xero.Data
{
    public class XeroAccountMappingsPredicate
    {
        public static Expression<System.Func<XeroAccountMappings, bool>> BranchNameIs(string name)
        {
            name = name.TrimAndLower();
            // Both sides are trimmed and lower-cased, so " Main " matches "main".
            return d => d.BranchName.Trim().ToLower().Equals(name);
        }
        public static Expression<System.Func<XeroAccountMappings, bool>> NameIs(string name)
        {
            name = name.TrimAndLower();
            // Only the stored account is lower-cased, not trimmed, so a stored value with
            // surrounding spaces does not match.
            return d => d.ValsaVexAccount.ToLower().Equals(name);
        }
        public static Expression<System.Func<XeroAccountMappings, bool>> GroupNameIs(string groupName)
        {
            if (groupName != null)
                groupName = groupName.Trim().ToLower();
            return d => d.GroupName.ToLower().Equals(groupName);
        }
        public static Expression<System.Func<XeroAccountMappings, bool>> IsPaymentGroup()
        {
            return d => d.IsPaymentGroup == true;
        }
    }
}
