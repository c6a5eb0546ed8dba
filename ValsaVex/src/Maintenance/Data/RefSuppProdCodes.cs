/*
 * Maps the RefSuppProdCode table, which links a supplier and a phone type to a supplier product
 * code and colour. It also provides expression builders that LINQ to SQL turns into WHERE clauses
 * or projections. A PhTypeList association joins each row to the PhTypeList row whose Type matches
 * PhType.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValsaVex.Inventory.Data;

namespace ValsaVex.Maintenance.Data
{
    
    [Table(Name="RefSuppProdCode")]
    public class RefSuppProdCodes
    {
        /// <summary>
        /// Holds the associated PhTypeList for the association below. LINQ to SQL fills it through
        /// the Storage name "phTypeListRef".
        /// </summary>
        private EntityRef<PhTypeList> phTypeListRef;
        private int id;
        private string supplierId;
        private string phType;
        private string supProdCode;
        private string color;
        private bool phone;

        [Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        [Column(DbType="nvarchar(50) NULL", UpdateCheck=UpdateCheck.Never)]
        public string SupplierId
        {
            get
            {
                return this.supplierId;
            }
            set
            {
                this.supplierId = value;
            }
        }


        [Column(DbType="nvarchar(50) NULL", UpdateCheck=UpdateCheck.Never)]
        public string PhType
        {
            get
            {
                return this.phType;
            }
            set
            {
                this.phType = value;
            }
        }

        [Column(DbType="nvarchar(30) NULL", UpdateCheck=UpdateCheck.Never)]
        public string SupProdCode
        {
            get
            {
                return this.supProdCode;
            }
            set
            {
                this.supProdCode = value;
            }
        }

        [Column(DbType="nvarchar(20) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Color
        {
            get
            {
                return this.color;
            }
            set
            {

                    this.color = value;

            }
        }

        [Column(DbType="bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public bool Phone
        {
            get
            {
                return this.phone;
            }
            set
            {

                    this.phone = value;

            }
        }

        /// <summary>
        /// With toggle true, matches rows that have a product code: not null and not blank after
        /// trimming. With toggle false, it returns the exact complement, so the two results
        /// together cover every row.
        /// </summary>
        public static Expression<Func<RefSuppProdCodes, bool>> ProductCodeExists(bool toggle=true)
        {
            if (toggle)
            {
                return d => d.SupProdCode != null && d.SupProdCode.Trim() != string.Empty;
            }

            return d => d.SupProdCode == null || d.SupProdCode.Trim() == string.Empty;
        }

        /// <summary>
        /// Contains on a local collection becomes a SQL IN list with one parameter per code.
        /// Matching is exact, with no trimming.
        /// </summary>
        public static Expression<Func<RefSuppProdCodes, bool>> SupplierProductCodesAre(IEnumerable<string> codes)
        {
            return d => codes.Contains(d.SupProdCode);
        }

        /// <summary>
        /// Trims the argument at call time, so a null productCode throws here. The stored code is
        /// compared untrimmed, and rows with a null code never match.
        /// </summary>
        public static Expression<Func<RefSuppProdCodes, bool>> ProductCodeIs(string productCode)
        {
            productCode = productCode.Trim();
            return x => productCode.Equals(x.SupProdCode);
        }

        /// <summary>
        /// Both sides are trimmed: the argument at call time and SupplierId inside the SQL, so a
        /// stored " Acme" matches "Acme ".
        /// </summary>
        public static Expression<Func<RefSuppProdCodes, bool>> SupplierNameIs(string name)
        {
            name = name.Trim();
            return d => d.SupplierId.Trim() == name;
        }

        /// <summary>
        /// Unlike SupplierNameIs, this does no trimming; each name must equal SupplierId exactly.
        /// </summary>
        public static Expression<Func<RefSuppProdCodes, bool>> SupplierNamesAre(IEnumerable<string> names)
        {
            return d => names.Contains(d.SupplierId);
        }

        /// <summary>
        /// A projection for Select that returns just the supplier product code.
        /// </summary>
        public static Expression<Func<RefSuppProdCodes, string>> GetProductCode()
        {
            return d => d.SupProdCode;
        }


        /// <summary>
        /// Joins this row's PhType to PhTypeList.Type. With deferred loading, reading the property
        /// queries the related row on first access, and it returns null when no row matches. There
        /// is no setter, so the link changes only through PhType.
        /// </summary>
        [Association(Storage = "phTypeListRef", ThisKey = "PhType", OtherKey = "Type")]
        public PhTypeList PhTypeList
        {
            get
            {
                return this.phTypeListRef.Entity;
            }
        }
    }
}
