/*
 * Builds filter expressions over SaleMovementAudits. They are returned as expression trees so
 * callers can combine them in a Where clause and have LINQ to SQL translate them to SQL rather
 * than filter in memory.
 */
namespace ValsaVex.Sales.Data
{
    using Db;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    public class SaleMovementAuditsPredicate
    {
        public static Expression<Func<SaleMovementAudits, bool>> DateBetween(
            DateTime start,
            DateTime end)
        {
            // Only the date part is compared and both ends are inclusive. A movement at 08:00 on
            // the start day matches even if start carries 10:00. Rows without MovDate never match.
            return d => d.MovDate.HasValue && d.MovDate.Value.Date >= start.Date &&
                d.MovDate.Value.Date <= end.Date;
        }

        public static Expression<Func<SaleMovementAudits, bool>> ExtractStatusIs(
            int extractStatus)
        {
            return d => d.XeroCarrierExtracted == extractStatus;
        }

        public static Expression<Func<SaleMovementAudits, bool>> IdsAre(
            IEnumerable<int> ids)
        {
            // The captured id collection becomes an IN list when the query is translated.
            return d => ids.Contains(d.MovementId);
        }

        public static Expression<Func<SaleMovementAudits, bool>> InvoiceNoIs(
            int number)
        {
            return d => d.Invoice == number;
        }

        public static Expression<Func<SaleMovementAudits, bool>> BranchCodesAre(
            IEnumerable<string> branchCodes)
        {
            return d => branchCodes.Contains(d.BranchCode);
        }

        public static Expression<Func<SaleMovementAudits, bool>> IsExtracted()
        {
            // An extract log entry counts only when it also has a non-empty extracted invoice
            // number and an FIDate. IsNotExtractLog below tests the event name alone.
            return d => d.MovementEvent == "EXTRACT"
                && d.FIExtractedInvoiceNumber != null
                && d.FIExtractedInvoiceNumber != string.Empty
                && d.FIDate.HasValue;
        }

        public static Expression<Func<SaleMovementAudits, bool>> ExtractedInvoiceNoIsLike(
            string extractedInvoiceNumber)
        {
            // String Contains translates to a substring match, so a partial number such as "12"
            // matches any extracted number containing it.
            return d => d.FIExtractedInvoiceNumber.Contains(extractedInvoiceNumber);
        }

        public static Expression<Func<SaleMovementAudits, bool>>
            IsNotExtractLog()
        {
            return d => d.MovementEvent != "EXTRACT";
        }

        public static Expression<Func<SaleMovementAudits, bool>>
            SaleAdjustmentExtractStatusIs(int extractStatus)
        {
            return d => d.IsSaleAdjExtracted == extractStatus;
        }

        public static Expression<Func<SaleMovementAudits, bool>>
            IsSaleAdjustment(bool isTrue)
        {
            return d => d.IsSaleAdjustment == isTrue;
        }
    }
}
