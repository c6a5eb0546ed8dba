/*
 * Builds filter expressions for SalePay queries, kept as expression trees so LINQ to SQL can
 * translate and combine them. The selector exposes the pay type name, which ToPaymentList compiles
 * to gather names before loading pay types.
 */
namespace ValsaVex.Sales.Data
{
    using Db;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Data.Linq;

    public class SalePayPredicate
    {
        public static Expression<Func<SalePay, bool>> BranchNamesAre(IEnumerable<string> names)
        {
            // SaleLocation is trimmed before matching but the given names are not, so names must
            // be passed without surrounding spaces.
            return d => names.Contains(d.SaleLocation.Trim());
        }

        public static Expression<Func<SalePay, bool>> DateBetween(
            DateTime start,
            DateTime end)
        {
            // Compares dates only, with both ends inclusive. Payments with no DatePaid never
            // match.
            return d => d.DatePaid.HasValue && d.DatePaid.Value.Date >= start.Date &&
                d.DatePaid.Value.Date <= end.Date;
        }

        public static Expression<Func<SalePay, bool>> ExtractStatusIs(int status)
        {
            // A payment whose extract flag is null matches no status, not even 0.
            return d => d.IsPayExtracted.HasValue && d.IsPayExtracted.Value == status;
        }

        public static Expression<Func<SalePay, bool>> IdsAre(IEnumerable<int> ids)
        {
            return d => ids.Contains(d.Id);
        }

        public static Expression<Func<SalePay, bool>> InvoiceNumberIs(int number)
        {
            return d => d.Invoice.Equals(number);
        }
        
        public static Expression<Func<SalePay, bool>> PayAmountNotNegativeandZero()
        {
            // Built by hand, this is the same as i => i.PayAmt > 0m, so zero and negative amounts
            // are both excluded.
            var paramExpression = Expression.Parameter(typeof(SalePay), "i");
            var function = Expression.Lambda<Func<SalePay, bool>>(Expression.GreaterThan(Expression.Property(paramExpression, typeof(SalePay).GetProperty("PayAmt").GetGetMethod()), Expression.Constant(0m, typeof(decimal))), paramExpression);

            return function;
        }

        public static Expression<Func<SalePay, bool>> InvoiceNumbersAre(IEnumerable<int> numbers)
        {
            return d => numbers.Contains(d.Invoice);
        }

        public static Expression<Func<SalePay, bool>> SeqNoIs(
            byte number)
        {
            return d => d.SeqNo.Equals(number);
        }

        public static Expression<Func<SalePay, bool>> HasSaleAdjInvoice(bool value)
        {
            // True keeps payments with a non-empty SaleAdjInvoice and false keeps null or empty
            // ones. A value of only spaces counts as present.
            return d => (value == true && d.SaleAdjInvoice != null && d.SaleAdjInvoice != "") ||
                (value == false && (d.SaleAdjInvoice == null || d.SaleAdjInvoice == ""));
        }
        public static Expression<Func<SalePay, bool>> CodeIs(int recordcode)
        {
            return pay => pay.Id == recordcode;
        }
    }

    public class SalePaySelector
    {
        public static Expression<Func<SalePay, string>> GetName()
        {
            return d => d.PayType;
        }
    }
}
