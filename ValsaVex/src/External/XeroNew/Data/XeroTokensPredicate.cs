/*
 * Builds LINQ expression predicates that filter stored XeroTokens rows by group name, organisation
 * id or timesheet suffix, as expression trees that a query provider can translate.
 */
using System;
using System.Linq.Expressions;


namespace ValsaVex.External.XeroNew.Data
{
    public class XeroTokensPredicate
    {
        public static Expression<Func<XeroTokens, bool>> GroupNameIs(string groupName)
        {
            // Pass "name:T" to find a timesheet connection's tokens.
            return d => d.UserId == groupName;
        }
        public static Expression<Func<XeroTokens, bool>> OrganisationIs(string organisationId)
        {
            return d => d.OrganisationId == organisationId;
        }
        public static Expression<Func<XeroTokens, bool>> IsTimesheetConnection()
        {
            // Matches on the suffix, so "Sydney:T" qualifies and "Sydney" does not.
            return d => d.UserId.EndsWith(":T");
        }
    }
}
