/*
 * Builds filter expressions over PlanTemplates rows for LINQ where clauses, each capturing its
 * argument so the comparison runs inside the query. The Is methods that trim and lowercase do so
 * on both sides, so those matches ignore case and surrounding spaces, while the Like methods test
 * for a substring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    public class PlanTemplatesPredicate
    {
        #region Private Constants

        private const string ContractPlanName = "Contract";

        #endregion

        #region Public Static Methods

        public static Expression<Func<PlanTemplates, bool>> CarrierNameIs(string name)
        {
            // The argument is normalised once, outside the lambda, so " Foo " and a column value
            // of "foo " both become "foo" and match; a null name stays null.
            if (name != null)
                name = name.Trim().ToLower();

            return (d => d.Carrier.Trim().ToLower() == name);
        }

        public static Expression<Func<PlanTemplates, bool>> CarrierNameLike(string name)
        {
            return (d => d.Carrier.Contains(name));
        }

        public static Expression<Func<PlanTemplates, bool>> CategoryNameExists(bool toggle = true)
        {
            // With toggle true the predicate keeps rows whose category is non-blank; with false it
            // keeps exactly the other rows, where the category is null or only spaces.
            if (toggle)
            {
                return (d => d.PlanCat != null && d.PlanCat.Trim() != "");
            }
            else
            {
                return (d => d.PlanCat == null || d.PlanCat.Trim() == "");
            }
        }

        public static Expression<Func<PlanTemplates, bool>> CategoryNameIs(string name)
        {
            if (name != null)
                name = name.Trim().ToLower();

            return (d => d.PlanCat.Trim().ToLower() == name);
        }

        public static Expression<Func<PlanTemplates, bool>> CategoryNameLike(string name)
        {
            return (d => d.PlanCat.Contains(name));
        }

        public static Expression<Func<PlanTemplates, bool>> OutrightCategoryAndCategoryNameLike(string name, string outrightCategoryName = "outright")
        {
            // The category is lowercased before both tests while both arguments are used as given,
            // so "Outright Sale" matches through the default "outright", but an argument
            // containing capitals can never match.
            return (d => d.PlanCat.ToLower().Contains(outrightCategoryName) ||
                        d.PlanCat.ToLower().Contains(name));
        }

        public static Expression<Func<PlanTemplates, bool>> ContractPeriodIs(short value)
        {
            return (d => d.ContractPeriod == value);
        }

        public static Expression<Func<PlanTemplates, bool>> IsNotContract()
        {
            // Keeps rows whose PhType does not contain "Contract" exactly as written; no case
            // change is applied.
            return (d => d.PhType.Contains(ContractPlanName) == false);
        }

        public static Expression<Func<PlanTemplates, bool>> NetworkTypeIs(string type)
        {
            if (type != null)
                type = type.Trim().ToLower();

            return (d => d.NetworkType.Trim().ToLower() == type);
        }

        public static Expression<Func<PlanTemplates, bool>> PhoneNameIs(string name)
        {
            return (d => d.PhType == name);
        }

        public static Expression<Func<PlanTemplates, bool>> PhoneNameLike(string name)
        {
            if (name != null)
                name = name.Trim();

            return (d => d.PhType.Contains(name));
        }

        public static Expression<Func<PlanTemplates, bool>> PlanNameIs(string name)
        {
            return (d => d.PlanType == name);
        }

        public static Expression<Func<PlanTemplates, bool>> PlanNamesAreNot(IEnumerable<string> names)
        {
            // The captured list is the set of excluded PlanType values; a row is kept when its
            // PlanType is not among them.
            return (d => names.Contains(d.PlanType) == false);
        }

        public static Expression<Func<PlanTemplates, bool>> PlanValueIs(float value)
        {
            // Rows with no PlanValue never match, whatever value is passed.
            return (d => d.PlanValue.HasValue && d.PlanValue.Value == value);
        }

        public static Expression<Func<PlanTemplates, bool>> ElteraPlanIdIs(string id)
        {
            // A row matches when the id equals any one of its four id columns.
            return (d => d.CommissionId == id ||
                        d.Bonus1Id == id ||
                        d.Bonus2Id == id ||
                        d.RebateId == id);
        }

        public static Expression<Func<PlanTemplates, bool>> TypeIs(string value)
        {
            if (value != null)
                value = value.Trim().ToLower();

            // Tests PlnType, a different column from the PlanType used by PlanNameIs.
            return (d => d.PlnType.Trim().ToLower() == value);
        }

        #endregion
    }
}
