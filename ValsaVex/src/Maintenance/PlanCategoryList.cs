/*
 * Resolves PlanCategory objects from the PlanCat table, either directly by category name or
 * through the category named on a plan list or plan template row. Every lookup validates its
 * string arguments, runs inside a no-lock transaction from DataManager and converts rows with
 * ToPlanCategory. The three repositories are built on the inherited ClientContext and are created
 * on first use; the two joins combine their queryables in one query.
 */
using System;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Maintenance
{
    public class PlanCategoryList: BusinessManager
    {
        private DbRepository<PlanCat> _planCategoryRepository;
        private DbRepository<PlanTemplates> _planTemplateRepository;
        private DbRepository<PlanLists> _planListRepository;

        private DbRepository<PlanCat> PlanCategoryRepository
        {
            get
            {
                if (_planCategoryRepository == null)
                {
                    _planCategoryRepository = new DbRepository<PlanCat>(ClientContext);
                }
                return _planCategoryRepository;
            }
        }

        private DbRepository<PlanTemplates> PlanTemplateRepository
        {
            get
            {
                if (_planTemplateRepository == null)
                {
                    _planTemplateRepository = new DbRepository<PlanTemplates>(ClientContext);
                }
                return _planTemplateRepository;
            }
        }

        private DbRepository<PlanLists> PlanListRepository
        {
            get
            {
                if (_planListRepository == null)
                {
                    _planListRepository = new DbRepository<PlanLists>(ClientContext);
                }
                return _planListRepository;
            }
        }

        public PlanCategory GetByName(string name)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(name, "name is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                return PlanCategoryRepository.SelectSingle(PlanCatsPredicate.NameIs(name)).ToPlanCategory();
            }
        }

        public PlanCategory GetByPlanName(string planName)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(planName, "planName is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
               // Rows without a category name are dropped by CategoryNameExists(true) before the
               // join, which matches the row's PlanCat value to a category's Category column;
               // SingleOrDefault gives null when nothing matches and throws
               // InvalidOperationException when more than one row does.
               return PlanListRepository.AsQueryable()
                    .Where(PlanListsPredicate.NameIs(planName))
                    .Where(PlanListsPredicate.CategoryNameExists(true))
                    .Join(PlanCategoryRepository.AsQueryable(), x => x.PlanCat, y => y.Category, (x, y) => y.ToPlanCategory())
                    .SingleOrDefault();
            }
        }

        public PlanCategory GetByPlanAndPhoneNames(string planName, string phoneName)
        {
            // Both names are required; either being null or empty throws ArgumentException.
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(planName, "planName is null or empty");
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(phoneName, "phoneName is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                // Distinct collapses templates that share a category name before the join, so two
                // templates of one category still give one result; two different categories make
                // SingleOrDefault throw InvalidOperationException.
                return PlanTemplateRepository.AsQueryable()
                    .Where(PlanTemplatesPredicate.PhoneNameIs(phoneName))
                    .Where(PlanTemplatesPredicate.PlanNameIs(planName))
                    .Where(PlanTemplatesPredicate.CategoryNameExists(true))
                    .Select(PlanTemplatesSelector.GetPlanCategoryName()).Distinct()
                    .Join(PlanCategoryRepository.AsQueryable(), x => x, y => y.Category, (x,y) => y.ToPlanCategory())
                    .SingleOrDefault();
            }
        }
        
    }
}
