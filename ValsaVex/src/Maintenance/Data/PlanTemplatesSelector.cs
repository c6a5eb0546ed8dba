/*
 * Supplies projection expressions that each select one text column from PlanTemplates rows, so a
 * query can fetch, for example, only carrier or plan names.
 */
using System;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    public class PlanTemplatesSelector
    {
        #region Public Static Method

        public static Expression<Func<PlanTemplates, string>> GetPhoneName()
        {
            return (d => d.PhType);
        }

        public static Expression<Func<PlanTemplates, string>> GetCarrierName()
        {
            return (d => d.Carrier);
        }

        public static Expression<Func<PlanTemplates, string>> GetPlanCategoryName()
        {
            return (d => d.PlanCat);
        }

        public static Expression<Func<PlanTemplates, string>> GetPlanName()
        {
            // Returns PlanType, the column that PlanNameIs in PlanTemplatesPredicate filters on.
            return (d => d.PlanType);
        }

        #endregion
    }
}
