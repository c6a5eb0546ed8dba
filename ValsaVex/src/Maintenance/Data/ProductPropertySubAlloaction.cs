/*
 * Maps rows of tblProductPropertySubAllocation for LINQ to SQL. Each row holds a sub-value
 * allocated under an allocation id, with a parent barcode and an optional category name.
 */
namespace ValsaVex.Maintenance.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    [global::System.Data.Linq.Mapping.TableAttribute(Name = "tblProductPropertySubAllocation")]
    public class ProductPropertySubAlloaction
    {
        [Column(Name = "suballocationid", DbType = "int identity(1,1) not null primary key", IsDbGenerated = true, IsPrimaryKey = true)]
        public int SubAllocationCode
        {
            get;
            set;
        }

        /// <summary>
        /// A plain integer column. No Association attribute links it to another table, so LINQ to
        /// SQL neither loads nor checks a related row.
        /// </summary>
        [Column(Name = "propertyallocationid", DbType = "int not null", UpdateCheck = UpdateCheck.Never)]
        public int PropertyAllocationId
        {
            get;
            set;
        }

        [Column(Name = "subvalueallocated", DbType = "nvarchar(max) not NULL", UpdateCheck = UpdateCheck.Never)]
        public string SubvalueAllocated
        {
            get;
            set;
        }

        [Column(Name = "parentbarcode", DbType = "nvarchar(max) not NULL", UpdateCheck = UpdateCheck.Never)]
        public string ParentBarcCode
        {
            get;
            set;
        }


        /// <summary>
        /// Nullable, unlike the other text columns here.
        /// </summary>
        [Column(Name = "categoryName", DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string CategoryName
        {
            get;
            set;
        }
    }
}
