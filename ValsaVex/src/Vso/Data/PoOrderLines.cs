using System.Data.Linq.Mapping;
using ValsaVex.Db;

namespace ValsaVex.Vso.Data
{
    /// <summary>
    /// One row per line of an order kept as a pre-order. OrderDetailsId holds the generated
    /// OrderHeaderId of its PoOrderHeaders row and RowId the 1-based position of the line.
    /// </summary>
    [Table(Name = "vso_staging.tblPOOrderLines")]
    public class PoOrderLines : DataManager
    {
        [Column(Name = "OrderDetails_Id", DbType = "int NOT NULL", IsPrimaryKey = true, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public int OrderDetailsId { get; set; }
        [Column(Name = "Row_Id", DbType = "int NOT NULL", IsPrimaryKey = true, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public int RowId { get; set; }
        [Column(Name = "UPC", DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string Upc { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string Description { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string SupplierProductCode { get; set; }
        [Column(DbType = "smallint NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public short? Qty { get; set; }
        [Column(DbType = "nvarchar(50) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string Unit { get; set; }
        [Column(DbType = "decimal(29,10) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public decimal? UnitCost { get; set; }
        [Column(DbType = "decimal(29,10) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public decimal? TotalCost { get; set; }
        [Column(DbType = "bit NOT NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public bool IsOrderLineResolved { get; set; }
        [Column(DbType = "nvarchar(255) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string SupplierPoNumber { get; set; }
        [Column(DbType = "nvarchar(50) NULL", IsPrimaryKey = false, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string PlanTemplate { get; set; }
        /// <summary>
        /// Saves the order line into database.
        /// </summary>
        public void Save()
        {
            var dataContext = ClientContext;
            dataContext.VsoPoOrderLines.InsertOnSubmit(this);
            dataContext.SubmitChanges();
        }
    }
}
