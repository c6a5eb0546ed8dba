/*
 * Builds filter expressions over RefAddDed rows by id, description, plan category id or one of
 * three display flags.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    public class RefAddDedsPredicate
    {
        #region Public Static Methods

        public static Expression<Func<RefAddDed, bool>> IdIn(List<int> ids)
        {
            // Matches rows whose Id appears in the captured list; an empty list matches no rows.
            return (d => ids.Contains(d.Id));
        }

        public static Expression<Func<RefAddDed, bool>> IdIs(int id)
        {
            return (d => d.Id == id);
        }

        public static Expression<Func<RefAddDed, bool>> NameIs(string name)
        {
            return (d => d.AddDedDesc == name);
        }

        public static Expression<Func<RefAddDed, bool>> PlanCategoryIdIs(int id)
        {
            return (d => d.PlanCatId == id);
        }

        /// <summary>
        /// Returns where a specific add/ded is shown on the add/ded maintenance screen.
        /// </summary>
        public static Expression<Func<RefAddDed, bool>> ShowInAddDed(int number)
        {
            // The number picks one of the nullable ShowInAddDed flags; a null flag counts as
            // false, so only rows with an explicit true match.
            switch (number)
            {
                case 1:
                    return (d => d.ShowInAddDed1 != null && d.ShowInAddDed1.Value == true);
                case 2:
                    return (d => d.ShowInAddDed2 != null && d.ShowInAddDed2.Value == true);
                case 3:
                    return (d => d.ShowInAddDed3 != null && d.ShowInAddDed3.Value == true);
                default:
                    // Any number outside 1 to 3, such as 0 or 4, throws at once, before any query
                    // is built.
                    throw new ArgumentException(string.Format("number '{0}' is not supported", number));
            }
        }

        #endregion
    }
}
