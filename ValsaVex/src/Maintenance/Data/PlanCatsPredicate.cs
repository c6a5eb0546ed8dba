/*
 * Filters plan categories by an exact Category match against the trimmed name; the stored column
 * itself is not trimmed.
 */
using System;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    public class PlanCatsPredicate
    {
        public static Expression<Func<PlanCat, bool>> NameIs(string name)
        {
            if (name != null)
            {
                name = name.Trim();
            }
            return d => d.Category == name;
        }
    }
}
