/*
 * Maps one dispatch order line to a row of the staging detail table through LINQ to SQL
 * attributes, and inserts it with Save. The caller fills the fields before calling Save, including
 * OrderHeaderId from a dispatch header that is already saved and a ClientContext. The database
 * generates OrderLineId.
 */
using System.Data.Linq.Mapping;
using ValsaVex.Db;

namespace ValsaVex.Vso.Data
{
    [Table(Name = "vso_staging.tblVSOCDispatchOrderDetails")]
    public class DispatchOrderDetails : DataManager
    {
        /// <summary>
        /// A plain int column that holds the header key by value. AddDispatch casts the header's
        /// numeric(20,0) key down to fit it.
        /// </summary>
        [Column(Name = "OrderHeader_ID", DbType = "int NOT NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public int OrderHeaderId { get; set; }
        /// <summary>
        /// A database-generated key: LINQ to SQL leaves it out of the INSERT and writes the new
        /// value back into this property after SubmitChanges.
        /// </summary>
        [Column(Name = "OrderLine_Id", DbType = "numeric(20,0) NOT NULL", IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public decimal OrderLineId { get; set; }
        [Column(Name = "DispatchHeader_ID", DbType = "numeric(20,0) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public decimal? DispatchHeaderId { get; set; }
        [Column(Name = "OrderDetailsID", DbType = "int NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public int? OrderDetailsId { get; set; }
        /// <summary>
        /// A column with no Name maps to the column spelled like the property, here ProductCode.
        /// </summary>
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string ProductCode { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string BrightstarProductCode { get; set; }
        [Column(DbType = "int NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public int? Qty { get; set; }
        [Column(DbType = "decimal(29,10) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public decimal? CostOfGoodsSold { get; set; }
        [Column(DbType = "tinyint NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public short? QtyOnBackOrder { get; set; }
        [Column(DbType = "nvarchar(MAX) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string SerialNumber { get; set; }
        [Column(DbType = "nvarchar(1) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string ImportStatus { get; set; }
        [Column(Name = "IsVSOExported", DbType = "bit NOT NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public bool IsVsoExported { get; set; }
        [Column(DbType = "nvarchar(MAX) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string ProDescription { get; set; }
        /// <summary>
        /// Saves the dispatch order details into database.
        /// </summary>
        public void Save()
        {
            // Uses the context the caller set on this object, not a fresh one, so the insert runs
            // on the same context as the rest of the import.
            var dataContext = ClientContext;
            // InsertOnSubmit only queues the row, and SubmitChanges writes it at once. Inside an
            // ambient TransactionScope the write enlists in that scope, so it still rolls back
            // unless the scope completes.
            dataContext.VsoDispatchOrderDetails.InsertOnSubmit(this);
            dataContext.SubmitChanges();
        }
    }
}
