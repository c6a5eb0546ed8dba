/*
 * Reads RefAddDed rows and returns them shaped as AddDeduction objects, selected by plan category
 * id, a show-in number or a name. Each public method validates its arguments first, then runs its
 * query inside a no-lock transaction from DataManager that is disposed once the result has been
 * produced. All three queries share one repository, created on first use from the inherited
 * ClientContext.
 */
using System;
using System.Collections.Generic;
using ValsaVex.Db;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Maintenance
{
    public class AddDeductionList : BusinessManager
    {
        private DbRepository<RefAddDed> _refAddDedRepository;

        private DbRepository<RefAddDed> RefAddDedRepository
        {
            get
            {
                // Created once and then reused, so every query of this instance goes through the
                // same ClientContext.
                if (_refAddDedRepository == null)
                {
                    _refAddDedRepository = new DbRepository<RefAddDed>(ClientContext);
                }
                return _refAddDedRepository;
            }
        }

        public IList<AddDeduction> GetByShowInAndPlanCategoryId(int number, int categoryId)
        {
            // Only 1, 2 and 3 are accepted; 0 or 4, for example, throws ArgumentException before
            // any query runs.
            if (number < 1 || number > 3)
            {
                throw new System.ArgumentException(string.Format("invalid number '{0}'. only number between 1 and 3 is accepted", number));
            }

            using (DataManager.CreateNoLockTransaction())
            {
                // Both predicates apply together, so a row must match the category id and the
                // show-in number.
                return RefAddDedRepository.SelectAllOf(RefAddDedsSelector.GetAddDeduction(),
                    RefAddDedsPredicate.PlanCategoryIdIs(categoryId),
                    RefAddDedsPredicate.ShowInAddDed(number));
            }
        }

        public IList<AddDeduction> GetAllByPlanCategoryId(int id)
        {
            ExtensionMethods.ThrowIfEmpty<ArgumentException>(id, string.Format("invalid id '{0}'", id));

            using (DataManager.CreateNoLockTransaction())
            {
                return RefAddDedRepository.SelectAllOf(RefAddDedsSelector.GetAddDeduction(),
                    RefAddDedsPredicate.PlanCategoryIdIs(id));
            }
        }

        public AddDeduction GetByName(string name)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(name, "name is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                return RefAddDedRepository.SelectSingleOf(RefAddDedsSelector.GetAddDeduction(),
                    RefAddDedsPredicate.NameIs(name));
            }

        }
    }
}
