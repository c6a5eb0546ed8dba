/*
 * Builds expression-tree filters over SaleControl rows for callers to combine or pass to a LINQ
 * provider. Each method captures its arguments in the returned lambda without evaluating it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValsaVex.Sales.Data;
namespace ValsaVex.Sales.Data
{
    public class SaleControlPredicate
    {
        public static Expression<Func<SaleControl, bool>> BranchNamesAre(IEnumerable<string> names)
        {
            // Only the stored location is trimmed, so "North  " matches a list holding "North",
            // but a list entry " North" never matches.
            Expression<Func<SaleControl, bool>> predicate = d => names.Contains(d.SaleLocation.Trim());
            return predicate;
        }

        public static Expression<Func<SaleControl, bool>> IdsAre(IEnumerable<int> ids)
        {
            Expression<Func<SaleControl, bool>> predicate = d => ids.Contains(d.Code);
            return predicate;
        }

        public static Expression<Func<SaleControl, bool>> InvoiceNumbersAre(IEnumerable<int> numbers)
        {
            Expression<Func<SaleControl, bool>> predicate = d => numbers.Contains(d.Invoice);
            return predicate;
        }



        public static Expression<Func<SaleControl, bool>> BranchNameIs(string salelocation)
        {

            // This is a substring match, so "North" also selects "North East".
            return i => i.SaleLocation.Contains(salelocation);



        }
        public static Expression<Func<SaleControl, bool>> NoOutstanding()
        {


            // Requires exact equality, so partial payments and overpayments are both excluded.
            return i => i.TotalSalePrice == i.TotalPaymentAmount;
        }
        public static Expression<Func<SaleControl, bool>> SalesRepNameIs(string salerepresentativename)
        {
            // Lowering both sides makes the match case-insensitive.
            return o => o.SalesRep.ToLower() == salerepresentativename.ToLower();
        }
        public static Expression<Func<SaleControl, bool>> InvoiceNumberIs(string invoicenumber)
        {

            // The parse is part of the expression, so a non-numeric string fails when the filter
            // is evaluated, not here.
            return u => u.Invoice == int.Parse(invoicenumber);

        }
        public static Expression<Func<SaleControl, bool>> SaleBetween(DateTime startDate, DateTime endDate)
        {
            // Only the sale's date part is compared, so a startDate of 10:00 excludes sales made
            // that day.
            return d => d.SaleDate.HasValue && d.SaleDate.Value.Date >= startDate && d.SaleDate.Value.Date <= endDate;
        }
        public static Expression<Func<SaleControl, bool>> isCustomerNumberExists(int customernumber)
        {
            return k => k.CustomerId == customernumber;
        }
    }
}
