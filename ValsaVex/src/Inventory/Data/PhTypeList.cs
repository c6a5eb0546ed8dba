/*
 * Maps the PHTYPElist table for LINQ to SQL and supplies filter and projection expressions for
 * querying it. The nullable price columns are bound to private fields, so a database null reads
 * back as zero through the public properties.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;

namespace ValsaVex.Inventory.Data
{
    [Table(Name = "PHTYPElist")]
    public class PhTypeList
    {
        /// <summary>
        /// Primary key generated by the database; no column on this type takes part in update
        /// conflict checks.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, IsDbGenerated = true, IsPrimaryKey = true)]
        public int Code { get; set; }

        [Column(Name = "CreatedDate", UpdateCheck = UpdateCheck.Never, DbType = "datetime NULL")]
        public DateTime? CreatedDate { get; set; }

        [Column(Name = "Description", UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(255) NULL")]
        public string Description { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "bit NOT NULL")]
        public bool Discontinued { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NULL")]
        public string Manufacturer { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(30) NULL")]
        public string SupProdCode { get; set; }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "nvarchar(50) NOT NULL")]
        public string Type { get; set; }

        [Column(Name = "GST", UpdateCheck = UpdateCheck.Never, DbType = "money NOT NULL")]
        public decimal Gst { get; set; }

        /// <summary>
        /// LINQ to SQL reads and writes this field directly. The RRP property turns a stored null
        /// into 0, and a new instance starts at 0.
        /// </summary>
        [Column(Name = "RRP", UpdateCheck = UpdateCheck.Never, DbType = "decimal(14, 2) NULL")]
        private decimal? _rrp = 0m;

        public decimal RRP { get { return _rrp ?? 0m; } set { _rrp = value; } }

        /// <summary>
        /// Uses the same null-to-zero handling as _rrp, exposed through PurchPrice.
        /// </summary>
        [Column(Name = "PurchPrice", UpdateCheck = UpdateCheck.Never, DbType = "decimal(14,2) NULL")]
        private decimal? _purchPrice = 0m;

        public decimal PurchPrice { get { return _purchPrice ?? 0m; } set { _purchPrice = value; } }

        [Column(UpdateCheck = UpdateCheck.Never, DbType = "varchar(50) NULL")]
        public string AccountRef { get; set; }

        [Column(Name = "UpdatedDate",UpdateCheck=UpdateCheck.Never, DbType = "datetime NULL")]
        public DateTime? UpdatedDate { get; set; }

        public static Expression<Func<PhTypeList, bool>> IsNotDiscontinued()
        {
            return d => d.Discontinued == false;
        }

        /// <summary>
        /// Projects a row into a new Product using member initialisers; when run in memory,
        /// EntityName becomes PhTypeList, the name of the runtime type.
        /// </summary>
        public static Expression<Func<PhTypeList, Product>> GetProduct()
        {
            return d=> new Product
            {
                Id = d.Code,
                SupplierCode = d.SupProdCode,
                Name = d.Type,
                Description = d.Description,
                CreateDate = d.CreatedDate,
                ManufacturerName = d.Manufacturer,
                EntityName= d.GetType().Name
            };
        }
        /// <summary>
        /// A null or empty manufacturerName drops the manufacturer condition; otherwise
        /// Manufacturer must equal it exactly.
        /// </summary>
        public static Expression<Func<PhTypeList, bool>> Matches(string text, string manufacturerName = "")
        {
            if (string.IsNullOrEmpty(manufacturerName))
                return d => d.Type.Contains(text) || d.Description.Contains(text);
            return d => (d.Type.Contains(text) || d.Description.Contains(text)) &&
                       d.Manufacturer == manufacturerName;
        }
        /// <summary>
        /// Only the Type column is trimmed, so the entries in names must already be trimmed to
        /// match; case is not folded.
        /// </summary>
        public static Expression<Func<PhTypeList, bool>> NamesAre(IEnumerable<string> names)
        {
            return d => names.Contains(d.Type.Trim());
        }
    }
}
