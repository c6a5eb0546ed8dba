/*
 * Maps a dispatch order header to the staging header table and inserts it through Save.
 * AddDispatch builds one per dispatch group, saves it, then reads the generated OrderHeaderId to
 * link each detail row to it. Every column uses UpdateCheck.Never, so none takes part in
 * optimistic concurrency checks on update.
 */
using System.Data.Linq.Mapping;
using ValsaVex.Db;
using ValsaVex.Security;

namespace ValsaVex.Vso.Data
{
    [Table(Name = "vso_staging.tblVSOCDispatchOrderHeader")]
    public class DispatchOrderHeaders : DataManager
    {
        /// <summary>
        /// Filled in by the database after SubmitChanges. It is numeric(20,0), wider than the int
        /// column in which detail rows store it.
        /// </summary>
        [Column(Name = "OrderHeader_Id", DbType = "numeric(20,0) NOT NULL", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public decimal OrderHeaderId { get; set; }
        [Column(Name = "DispatchHeader_Id", DbType = "numeric(20,0) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public decimal? DispatchHeaderId { get; set; }
        [Column(DbType = "bigint NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public long? CustomerOrderNumber { get; set; }
        /// <summary>
        /// Kept as text rather than a date, so the order's timestamp string is stored as received.
        /// </summary>
        [Column(DbType = "nvarchar(MAX) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string OrderDateTime { get; set; }
        [Column(DbType = "bigint NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public long? WarehouseOrderNumber { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string OrderType { get; set; }
        [Column(Name = "ShipperID", DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string ShipperId { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string ConsignmentNoteNumber { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string BillToCode { get; set; }
        /// <summary>
        /// Stored as int although the incoming ship-to code is a string. AddDispatch converts it
        /// with int.Parse, which throws FormatException on input that is not numeric.
        /// </summary>
        [Column(DbType = "int NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public int? ShipToCode { get; set; }
        [Column(Name = "OrderNotification_Id", DbType = "numeric(20,0) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public decimal? OrderNotificationId { get; set; }
        [Column(DbType = "nvarchar(1) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string ImportStatus { get; set; }
        /// <summary>
        /// Saves the dispatch order header into database.
        /// </summary>
        public void Save()
        {
            // Same insert pattern as the detail rows: the caller supplies ClientContext, and the
            // row is written immediately rather than batched.
            var dataContext = ClientContext;
            dataContext.VsoDispatchOrderHeaders.InsertOnSubmit(this);
            dataContext.SubmitChanges();
        }
    }
}
