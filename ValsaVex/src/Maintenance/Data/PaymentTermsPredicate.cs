/*
 * Filters payment terms by Id and projects rows into PaymentTerm objects. The projection widens
 * the byte-sized Months and DayOfMonth to short and keeps nulls as null.
 */
using System;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    public class PaymentTermsPredicate
    {
        public static Expression<Func<PaymentTerms, bool>> IdIs(int id)
        {
            return d => d.Id == id;
        }
    }
    public class PaymentTermsSelector
    {
        public static Expression<Func<PaymentTerms, PaymentTerm>> GetPaymentTerm()
        {
            // Widening byte to short cannot lose data, so values written through
            // PaymentTerms.Parse come back unchanged when they were 0 to 255.
            return d => new PaymentTerm
            {
                Id = d.Id,
                Name = d.Name,
                 Days = d.Days,
                Months = d.Months != null ? (short)d.Months.Value : (short?)null,
                DayOfMonth = d.DayOfMonth != null ? (short)d.DayOfMonth.Value : (short?)null
            };
        }
    }
}
