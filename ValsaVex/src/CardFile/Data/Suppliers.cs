/*
 * Maps each row of the Supplier table onto a Suppliers object through LINQ to SQL attributes, one
 * property per column, and adds one reusable name filter. Every column is marked
 * UpdateCheck.Never, so updates and deletes are not guarded by comparing the row's original
 * values. IsSupplierNameIs returns an expression tree that a query provider turns into SQL, not a
 * delegate run in memory.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Linq.Expressions;
using System.Linq;

namespace ValsaVex.CardFile.Data
{
    [Table(Name = "Supplier")]
    public class Suppliers : DataManager
    {
        /// <summary>
        /// The database assigns Code on insert, and LINQ to SQL reads it back into this property
        /// when changes are submitted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck=UpdateCheck.Never)]
        public int Code { get; set; }

        [Column(DbType="nvarchar(50) NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public string Name { get; set; }

        [Column(DbType="nvarchar(30) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Address { get; set; }

        [Column(DbType="nvarchar(30) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Suburb { get; set; }

        [Column(DbType="nvarchar(10) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Post { get; set; }

        [Column(DbType="nvarchar(15) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Phone { get; set; }

        [Column(DbType="bit NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public bool Discontinued { get; set; }

        [Column(DbType="nvarchar(20) NULL", UpdateCheck=UpdateCheck.Never)]
        public string SupplierType { get; set; }

        [Column(DbType="nvarchar(15) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Fax { get; set; }

        [Column(DbType="nvarchar(100) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Email { get; set; }

        [Column(DbType="nvarchar(50) NULL", UpdateCheck=UpdateCheck.Never)]
        public string ConName { get; set; }

        [Column(DbType="nvarchar(20) NULL", UpdateCheck=UpdateCheck.Never)]
        public string SuppAcc { get; set; }

        /// <summary>
        /// Name points the property at the column's own spelling where it differs from the property
        /// name.
        /// </summary>
        [Column(Name = "settlementDays", DbType="int NULL", UpdateCheck=UpdateCheck.Never)]
        public int? SettlementDays { get; set; }

        [Column(DbType="tinyint NULL", UpdateCheck=UpdateCheck.Never)]
        public short? SettlementDay { get; set; }

        [Column(DbType="tinyint NULL", UpdateCheck=UpdateCheck.Never)]
        public short? SettlementMonths { get; set; }

        [Column(Name = "masterBilling", DbType="nvarchar(50) NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public string MasterBilling { get; set; }

        /// <summary>
        /// The default clause is part of the DbType text; because the column is not marked
        /// IsDbGenerated, inserts still send this property's value.
        /// </summary>
        [Column(Name = "CreatedDate", DbType = "datetime not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime CreatedDate { get; set; }

        [Column(Name = "ModifiedDate", DbType = "datetime not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime ModifiedDate { get; set; }

        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }

        public static Expression<Func<Suppliers, bool>> IsSupplierNameIs(string suppliername)
        {
            // Lowercasing happens once here, outside the lambda, so the query captures the ready
            // value; a null argument throws before any query is built.
            String vsuppliername = suppliername.ToLower();
            // Case-insensitive substring match: an argument of "ACME" becomes "acme" and matches a
            // name such as "Acme Parts".
            return o => o.Name.ToLower().Contains(vsuppliername);
        }
    }
}
