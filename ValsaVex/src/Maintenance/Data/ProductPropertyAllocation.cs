/*
 * Maps rows of tblProductPropertyAlocation for LINQ to SQL, each pairing a property list name with
 * a barcode under a database-generated key.
 */
namespace ValsaVex.Maintenance.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    [global::System.Data.Linq.Mapping.TableAttribute(Name = "tblProductPropertyAlocation")]
    public class ProductPropertyAllocation
    {
        /// <summary>
        /// The column is named alocationid. LINQ to SQL fills this property from the identity after
        /// an insert.
        /// </summary>
        [Column(Name = "alocationid", DbType = "int  not null identity(1,1) primary key", IsDbGenerated = true, IsPrimaryKey = true)]
        public int Id
        {
            get;
            set;
        }

        [Column(Name = "propertylistname", DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string PropertyName
        {
            get;
            set;
        }

        [Column(Name = "barcode", DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string BarCode
        {
            get;
            set;
        }
    }
}
