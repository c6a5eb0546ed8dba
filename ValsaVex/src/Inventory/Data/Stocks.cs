/*
 * Maps one row of the STOCK table and lets the row save itself. Because the class derives from
 * DataManager, Save uses the inherited ClientContext. A new instance, recognised by a StockId of
 * zero, is queued for insert, and then all pending changes in that context are submitted. All
 * columns use UpdateCheck.Never, so updates are not guarded by comparing original values.
 */
namespace ValsaVex.Inventory.Data
{
    using ValsaVex.Ui;
    using System;
    using System.Data.Linq.Mapping;

    [Table(Name = "STOCK")]
    public class Stocks : DataManager
    {
        /// <summary>
        /// Identity column filled by the database on insert; zero is how Save tells a new row from
        /// an existing one.
        /// </summary>
        [Column(Name = "StockID", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int StockId { get; set; }

        [Column(DbType = "nvarchar(250) NULL", UpdateCheck = UpdateCheck.Never)]
        public string AccType { get; set; }

        [Column(DbType = "nvarchar(30) NULL", UpdateCheck = UpdateCheck.Never)]
        public string AccBarcode { get; set; }

        [Column(DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SalesRep { get; set; }

        [Column(Name = "Serial_No", DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SerialNo { get; set; }

        [Column(DbType = "nvarchar(30) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SupProdCode { get; set; }

        [Column(Name = "IMEI", DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Imei { get; set; }

        [Column(DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string PhType { get; set; }

        [Column(Name = "Pricerrp", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal PriceRrp { get; set; }

        [Column(Name = "PriceCost", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal PriceCost { get; set; }

        /// <summary>
        /// PurDate is required while ToRepDate may stay null; smalldatetime stores values only to
        /// the minute.
        /// </summary>
        [Column(Name = "PurDate", DbType = "smalldatetime NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public DateTime PurDate { get; set; }

        [Column(Name = "ToRepDate", DbType = "smalldatetime NULL", UpdateCheck = UpdateCheck.Never)]
        public DateTime? ToRepDate { get; set; }

        [Column(Name = "OrigBranchCode", DbType = "smallint NULL", UpdateCheck = UpdateCheck.Never)]
        public short? OrigBranchCode { get; set; }

        [Column(Name = "GST", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal GST { get; set; }

        [Column(Name = "SupplierID", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SupplierId { get; set; }

        [Column(Name = "Supplier_Inv", DbType = "NVARCHAR (MAX) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SupplierInvoiceNumber { get; set; }

        [Column(Name = "ReservationNumber", DbType = "NVARCHAR (MAX) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ReservationNumber { get; set; }

        /// <summary>
        /// These three text columns declare an empty-string default rather than null.
        /// </summary>
        [Column(Name = "ReservationInternalnote", DbType = "nvarchar(max) default('')", UpdateCheck = UpdateCheck.Never)]
        public string ReservationInternalnote { get; set; }

        [Column(Name = "Reservationnote", DbType = "nvarchar(max) default('')", UpdateCheck = UpdateCheck.Never)]
        public string Reservationnote { get; set; }

        [Column(Name = "Reservationsalerepname", DbType = "nvarchar(max) default('')", UpdateCheck = UpdateCheck.Never)]
        public string Reservationsalerepname { get; set; }

        [Column(Name = "StockStatusID", DbType = "int NULL", UpdateCheck = UpdateCheck.Never)]
        public int? StockStatusID { get; set; }

        [Column(Name = "color", DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Color { get; set; }

        #region Insert, Update, Delete methods

        /// <summary>
        /// An existing row is written only if this instance is tracked by ClientContext.
        /// SubmitChanges also saves any other pending changes held by that context.
        /// </summary>
        public void Save()
        {
            var ctx = this.ClientContext;
            if (this.StockId == 0) ctx.Stocks.InsertOnSubmit(this);
            ctx.SubmitChanges();
        }

        #endregion
    }
}
