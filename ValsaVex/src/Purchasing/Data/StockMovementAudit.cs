/*
 * Maps stock movement audit rows to a LINQ to SQL entity and pairs it with a key selector and a
 * set of reusable filter predicates. The predicates return expression trees, so callers can
 * combine them in Where clauses and have them run as SQL against the same table. Values passed in
 * are captured by the lambdas and read when the query runs, not when the predicate is built.
 */
namespace ValsaVex.Purchasing.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Data.Linq.Mapping;
   
    [Table(Name = "StockMovementAudit")]
    public class StockMovementAudits
    {
        /// <summary>
        /// The database assigns this key on insert, and the context reads it back after
        /// SubmitChanges, so any value set beforehand is not used.
        /// </summary>
        [Column(Name = "movementid", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never, DbType = "int NOT NULL")]
        public int MovementId { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "varchar(50) NULL")]
        public string Branch { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "datetime NULL")]
        public DateTime? MovDate { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "varchar(30) NULL")]
        public string AccBarcode { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "varchar(50) NULL")]
        public string AccountRef { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "varchar(30) NULL")]
        public string SuppProdCode { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "varchar(20) NULL")]
        public string Imei { get; set; }

        /// <summary>
        /// The column is stored as float but exposed as decimal?, so amounts pass through binary
        /// floating point and may not round-trip exactly.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, DbType = "float NULL")]
        public decimal? PriceCost { get; set; }

        [Column(Name = "GST", UpdateCheck = UpdateCheck.Never, DbType = "float NULL")]
        public decimal? Gst { get; set; }

        [Column(Name = "GSTFreeAmt", UpdateCheck = UpdateCheck.Never, DbType = "float NULL")]
        public decimal? GstFreeAmt { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "varchar(20) NULL")]
        public string OrderRef { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "varchar(50) NULL")]
        public string SupplierId { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, Name = "Supplier_Inv", DbType = "varchar(20) NULL")]
        public string SupplierInv { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "varchar(10) NULL")]
        public string MovementEvent { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NULL")]
        public int? IsMovExtracted { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "int NULL")]
        public int? IsPurchExtracted { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string PhType { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string Carrier { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, Name = "invoiceDueDate", DbType = "datetime NULL")]
        public DateTime? InvoiceDueDate { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(250) NULL")]
        public string AccType { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "datetime NULL")]
        public DateTime? PurDate { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NULL")]
        public bool? IsAdjustment { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "varchar(max) NULL")]
        public string OriginalSupplierInvoiceNumber { get; set; }

        /// <summary>
        /// Has no Column attribute, so it is never read from or written to the table and only lives
        /// on the in-memory object.
        /// </summary>
        public string TempNotes { get; set; }
    }

    public class StockMovementAuditsSelector
    {
        public static Expression<Func<StockMovementAudits, int>> GetId()
        {
            return d => d.MovementId;
        }
    }

    public class StockMovementAuditsPredicate
    {
        public static Expression<Func<StockMovementAudits, bool>> BranchNamesAre(IEnumerable<string> names)
        {
            // Becomes an IN test on Branch; the collection is read when the query runs, so
            // changing it before enumeration changes the result.
            return d => names.Contains(d.Branch);
        }

        /// <summary>
        /// Filter by date where start and end represent the date period of data to be search
        /// </summary>
        /// <remarks>If isSearchByMovementDate is true, search will be performed in movement date, otherwise purchase date</remarks> 
        public static Expression<Func<StockMovementAudits, bool>> DateBetween(DateTime start, DateTime end, bool isSearchByMovementDate)
        {
            // Only the date parts are compared, so both ends are whole days: a row at 23:59 on the
            // end day still matches. Rows whose chosen date is null never match. The cast gives
            // the conditional a type, because the two lambdas have no type on their own.
            return isSearchByMovementDate
                ? d => d.MovDate.HasValue && d.MovDate.Value.Date >= start.Date && d.MovDate.Value.Date <= end.Date
                : (Expression<Func<StockMovementAudits, bool>>)(d => d.PurDate.HasValue && d.PurDate.Value.Date >= start.Date && d.PurDate.Value.Date <= end.Date);
        }

        public static Expression<Func<StockMovementAudits, bool>> ExtractStatusIs(int extractStatus)
        {
            // A null extract flag never matches, whatever status is asked for.
            return d => d.IsMovExtracted.HasValue && d.IsMovExtracted.Value == extractStatus;
        }

        public static Expression<Func<StockMovementAudits, bool>> IdsAre(IEnumerable<int> ids)
        {
            return d => ids.Contains(d.MovementId);
        }

        public static Expression<Func<StockMovementAudits, bool>> SupplierInvoiceNumberIs(string supplierInvoiceNumber)
        {
            return d => d.SupplierInv == supplierInvoiceNumber;
        }

        public static Expression<Func<StockMovementAudits, bool>> SupplierInvoiceNumbersAre(List<string> supplierInvNos)
        {
            return d => supplierInvNos.Contains(d.SupplierInv);
        }

        public static Expression<Func<StockMovementAudits, bool>> MovementEventIs(StockMovementEvent movementEvent)
        {
            // The enum is compared by its name, so the column must hold the member name as text,
            // not its number.
            return d => d.MovementEvent == movementEvent.ToString();
        }

        public static Expression<Func<StockMovementAudits, bool>> IsAdjustment(bool isAdjustment)
        {
            // The HasValue test keeps null rows out for both true and false requests.
            return d => d.IsAdjustment.HasValue && d.IsAdjustment == isAdjustment;
        }

        public static Expression<Func<StockMovementAudits, bool>> OriginalSupplierInvoiceIs(string supplierInvoiceNo)
        {
            return d => d.OriginalSupplierInvoiceNumber == supplierInvoiceNo;
        }
    }
}
