/*
 * Maps audit rows of sale movements to tblSaleMovementAudit through LINQ to SQL attributes. Save
 * persists an instance through the ClientContext inherited from DataManager. A small selector
 * class exposes the invoice and detail id for use as keys. Every mapped column uses
 * UpdateCheck.WhenChanged, so a column takes part in the optimistic concurrency check on update
 * only when its value was changed.
 */
namespace ValsaVex.Sales.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using Db;
    using System;

    [Table(Name = "tblSaleMovementAudit")]
    public class SaleMovementAudits : DataManager
    {
        /// <summary>
        /// The database assigns this key on insert, so it stays 0 on a new instance until changes
        /// are submitted; Save relies on that.
        /// </summary>
        [Column(Name = "movementid", DbType = "int NOT NULL",
            IsPrimaryKey = true, IsDbGenerated = true,
            UpdateCheck = UpdateCheck.WhenChanged)]
        public int MovementId { get; set; }

        [Column(Name = "SaleDetailsID", DbType = "int NULL",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public int SaleDetailsId { get; set; }

        [Column(DbType = "int NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public int Invoice { get; set; }

        [Column(DbType = "smalldatetime NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public DateTime? MovDate { get; set; }

        [Column(DbType = "varchar(50) NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public string AccountRef { get; set; }

        [Column(DbType = "varchar(20) NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public string TransType { get; set; }

        [Column(DbType = "decimal(19,2) NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public decimal? TransAmount { get; set; }

        [Column(DbType = "decimal(19,2) NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public decimal? Gst { get; set; }

        [Column(DbType = "varchar(20) NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public string MovementEvent { get; set; }

        /// <summary>
        /// Holds an integer extract status for the carrier.
        /// SaleMovementAuditsPredicate.ExtractStatusIs filters on it.
        /// </summary>
        [Column(Name = "xeroCarrierExtracted", DbType = "int NOT NULL",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public int XeroCarrierExtracted { get; set; }

        [Column(DbType = "nvarchar(50) NULL",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public string Carrier { get; set; }

        /// <summary>
        /// Columns with no Name or DbType take the property name as the column name and let LINQ to
        /// SQL infer the type.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.WhenChanged)]
        public string FIAccRef { get; set; }

        [Column(UpdateCheck = UpdateCheck.WhenChanged)]

        public DateTime? FIDate { get; set; }

        [Column(UpdateCheck = UpdateCheck.WhenChanged)]

        public string FIExtractedInvoiceNumber { get; set; }

        [Column(UpdateCheck = UpdateCheck.WhenChanged)]
        public string FIContact { get; set; }

        [Column(UpdateCheck = UpdateCheck.WhenChanged)]
        public string BranchName { get; set; }

        [Column(UpdateCheck = UpdateCheck.WhenChanged)]
        public string BranchCode { get; set; }

        [Column(DbType = "money", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public decimal? FIPurchasePrice { get; set; }

        [Column(Name = "isSaleAdjExtracted",
            DbType = "int NOT NULL",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public int IsSaleAdjExtracted { get; set; }

        [Column(Name = "isSaleAdjustment", DbType = "bit NOT NULL",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public bool IsSaleAdjustment { get; set; }

        /// <summary>
        /// This property has no Column attribute, so it is never read from or written to the table.
        /// </summary>
        public EntityData Data { get; set; }

        /// <summary>
        /// A key of 0 or less marks a new row, which is queued for insert. Otherwise the row is not
        /// queued. SubmitChanges then sends everything pending on that context, not only this row.
        /// </summary>
        public void Save()
        {
            CpContext dc = ClientContext;

            if (MovementId <= 0)
            {
                dc.SaleMovementAudits.InsertOnSubmit(this);
            }

            dc.SubmitChanges();
        }
    }

    /// <summary>
    /// Simple accessors that can be passed as key selectors, for example when grouping audits by
    /// invoice or by sale detail.
    /// </summary>
    public static class SaleMovementAuditsSelector
    {
        public static int GetInvoice(SaleMovementAudits data)
        {
            return data.Invoice;
        }

        public static int GetSaleDetailId(SaleMovementAudits data)
        {
            return data.SaleDetailsId;
        }
    }
}
