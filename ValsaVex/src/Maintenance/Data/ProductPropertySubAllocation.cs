/*
 * Maps tblProductPropertySubAllocation to an entity. Each row ties a sub-value and a parent
 * barcode to a property allocation, with an optional category name, an active flag and a
 * segmentation code. The DbType strings record identity, nullability and defaults, and
 * UpdateCheck.Never leaves each non-key column out of concurrency checks on update.
 */
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "tblProductPropertySubAllocation")]
    public class ProductPropertySubAllocation
    {
        /// <summary>
        /// The key is generated by the database identity, so its value is only known after the
        /// insert is submitted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "int identity(1,1) not null primary key", Name = "suballocationid")]
        public int SubAllocationCode { get; set; }

        [Column(DbType = "int not null", Name = "propertyallocationid",
            UpdateCheck = UpdateCheck.Never)]
        public int PropertyAllocationId { get; set; }

        [Column(DbType = "nvarchar(max) not NULL", Name = "subvalueallocated",
            UpdateCheck = UpdateCheck.Never)]
        public string SubvalueAllocated { get; set; }

        [Column(DbType = "nvarchar(max) not NULL", Name = "parentbarcode",
            UpdateCheck = UpdateCheck.Never)]
        public string ParentBarCode { get; set; }

        /// <summary>
        /// The only nullable text column; filters that call ToLower on it must allow for null.
        /// </summary>
        [Column(DbType = "nvarchar(max) NULL", Name = "categoryName",
            UpdateCheck = UpdateCheck.Never)]
        public string CategoryName { get; set; }

        /// <summary>
        /// Stored as ActiveFlag with a default of 0, so a new row is inactive unless Active is set.
        /// </summary>
        [Column(DbType = "bit default(0) not null", Name = "ActiveFlag",
            UpdateCheck = UpdateCheck.Never)]
        public bool Active { get; set; }

        [Column(DbType = "int default(0) not null", Name = "SegmentationCode",
            UpdateCheck = UpdateCheck.Never)]
        public int SegmentationCode { get; set; }
    }
}
