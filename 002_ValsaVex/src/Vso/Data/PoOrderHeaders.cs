using System;
using System.Data.Linq.Mapping;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Security;

namespace ValsaVex.Vso.Data
{
    /// <summary>
    /// Header of an order kept as a pre-order. Its lines reference OrderHeaderId through their
    /// OrderDetailsId.
    /// </summary>
    [Table(Name = "vso_staging.tblPOOrderHeader")]
    public class PoOrderHeaders : DataManager
    {
        /// <summary>
        /// Zero means the row has not been saved yet. Save uses this to choose between insert and
        /// update.
        /// </summary>
        [Column(Name = "OrderHeader_Id", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int OrderHeaderId { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string OrderType { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string CustomerOrderNumber { get; set; }
        [Column(DbType = "bigint NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public long? WarehouseOrderNumber { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string OrderDateTime { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string BillToCode { get; set; }
        [Column(Name = "OrderNotification_Id", DbType = "numeric(20,0) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public decimal? OrderNotificationId { get; set; }
        [Column(DbType = "nvarchar(1) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string ImportStatus { get; set; }
        [Column(DbType = "nvarchar(50) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string ShipToCode { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string SupplierInfo { get; set; }
        [Column(DbType = "nvarchar(50) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string PlanTemplate { get; set; }
        [Column(DbType = "bit NOT NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public bool IsOrderCompleted { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string SupplierPoNumber { get; set; }
        [Column(DbType = "datetime NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public DateTime? CreatedDate { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string BranchName { get; set; }
        /// <summary>
        /// Saves the order header into database.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Cannot save order header.</exception>
        public void Save()
        {
            var dataContext = ClientContext;
            // A new object has OrderHeaderId 0, so it is inserted and gets its key from the
            // database.
            if (this.OrderHeaderId == 0)
            {
                // new record
                dataContext.VsoPoOrderHeaders.InsertOnSubmit(this);
            }
            else
            {
                // existing record
                bool isExisting = dataContext.VsoPoOrderHeaders.Any(d => d.OrderHeaderId == this.OrderHeaderId);
                // Attach(this, true) marks every column as changed. LINQ to SQL allows this here
                // because no member uses update checks.
                if (isExisting)
                {
                    // update
                    dataContext.VsoPoOrderHeaders.Attach(this, true);
                }
                else
                {
                    // add the record with specified headerId
                    dataContext.VsoPoOrderHeaders.InsertOnSubmit(this);
                }
            }
            // Submits all pending changes in the shared context and fills in the generated key.
            dataContext.SubmitChanges();
        }
    }
}
