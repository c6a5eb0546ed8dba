/*
 * Filters SaleComboItem rows by invoice number or by combo header code for LINQ queries.
 */
using System;
using System.Linq.Expressions;

namespace ValsaVex.Sales.Data
{
    /// <summary>
    /// Predicate for SaleComboItem
    /// </summary>
    public static class SaleComboItemPredicate
    {
        public static Expression<Func<SaleComboItem, bool>> IsInvoice(int invoicenumber)
        {
            // The int is converted to its plain string form, so only exact text matches. A stored
            // value such as "0042" does not match 42.
            return (o => o.InvoiceNumber == invoicenumber.ToString());
        }

        public static Expression<Func<SaleComboItem, bool>> IsComboHeader(int comboheadercode)
        {
            return (l => l.ComboHeaderCode == comboheadercode);
        }
    }
}
