using System.Data.Linq.Mapping;
using ValsaVex.Db;

namespace ValsaVex.Vso.Data
{
    /// <summary>
    /// The supplier names that VSO orders may be booked against. VsoDataManager.GetAnySupplierNameIn
    /// matches the client's supplier names against Supplier.
    /// </summary>
    [Table(Name = "vso_staging.tblSuppliers")]
    public class Suppliers
    {
        [Column(DbType = "nvarchar(255) NOT NULL", CanBeNull = false, IsPrimaryKey = true, IsDbGenerated = false, UpdateCheck = UpdateCheck.Never)]
        public string Supplier { get; set; }
    }
}
