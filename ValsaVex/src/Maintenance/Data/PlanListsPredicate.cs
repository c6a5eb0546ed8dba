/*
 * Supplies LINQ expression trees over PlanLists rows. The filters cover carrier, category, plan
 * name, contract period and airtime value, and the projections give PhonePlan objects or category
 * names. Only the carrier filter ignores case and surrounding spaces; the other name filters
 * compare exactly, and the numeric filters never match rows where the column is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    public class PlanListsPredicate
    {
        public static Expression<Func<PlanLists, bool>> CarrierNameIs(
            string name)
        {
            if (name != null)
            {
                name = name.Trim().ToLower();
            }
            // Both sides are trimmed and lowered, so a carrier stored as "ACME " matches "acme".
            return d => d.Carrier.Trim().ToLower() == name;
        }
        public static Expression<Func<PlanLists, bool>> CategoryNameExists(
            bool toggle = true)
        {
            if (toggle)
            {
                // A category of only spaces counts as missing, because Trim reduces it to "".
                return d => d.PlanCat != null && d.PlanCat.Trim() != "";
            }
            // This branch is the exact complement of the one above, covering null, "" and
            // whitespace-only values.
            return d => d.PlanCat == null || d.PlanCat.Trim() == "";
        }
        public static Expression<Func<PlanLists, bool>> CategoryNameIs(
            string name)
        {
            return d => d.PlanCat == name;
        }
        public static Expression<Func<PlanLists, bool>> NameIs(string name)
        {
            return d => d.Plan == name;
        }
        public static Expression<Func<PlanLists, bool>> NamesAre(IEnumerable<string> names)
        {
            return d => names.Contains(d.Plan);
        }
        public static Expression<Func<PlanLists, bool>> ContractPeriodIs(short value)
        {
            // The explicit null check means rows without a Term never match any requested period,
            // including 0.
            return d => d.Term != null && d.Term.Value == value;
        }
        public static Expression<Func<PlanLists, bool>> ValueIs(float value)
        {
            // Exact float equality: a stored 99.99 matches only when the argument's float value is
            // identical.
            return d => d.AirTimeMin != null && d.AirTimeMin.Value == value;
        }
    }

    public class PlanListsSelector
    {
        public static Expression<Func<PlanLists, PhonePlan>> GetPhonePlan()
        {
            // A null AirTimeMin or Term is read as the type default, so every row can be
            // materialized.
            Expression<Func<PlanLists, PhonePlan>> expression
                = d => new PhonePlan
                {
                    Id = d.Code,
                    Name = d.Plan,
                    Value = (decimal)(d.AirTimeMin ?? 0),
                    Term = (int)(d.Term ?? 0),
                    Type = d.PlanType,
                    CategoryName = d.PlanCat,
                    NetworkType = d.NetworkType,
                    CarrierName = d.Carrier
                };
            return expression;
        }
        public static Expression<Func<PlanLists, string>> GetCategoryName()
        {
            return (d => d.PlanCat);
        }
    }
}
