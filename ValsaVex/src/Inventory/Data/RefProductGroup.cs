/*
 * Maps the refProduct_Group table for LINQ to SQL and supplies reusable filter and projection
 * expressions over it. Every mapped column uses UpdateCheck.Never, so updates do not compare
 * original values for concurrency. The static methods return expression trees rather than
 * delegates so a query provider can translate them. Name filters trim and lower-case both the
 * argument and the column.
 */
namespace ValsaVex.Inventory.Data
{
    using ValsaVex.Ui;
    using System;
    using System.Collections.Generic;
    using System.Data.Linq.Mapping;
    using System.Linq;
    using System.Linq.Expressions;

    [Table(Name = "refProduct_Group")]
    public class RefProductGroup
    {
        [Column(DbType = "nvarchar(15) NULL", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string Cat0 { get; set; }

        /// <summary>
        /// Identity key generated by the database; it is zero on a new, unsaved instance.
        /// </summary>
        [Column(Name = "Group_ID", UpdateCheck = UpdateCheck.Never, IsPrimaryKey = true, IsDbGenerated = true)]
        public int GroupId { get; set; }

        [Column(Name = "Prod_Group", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string ProdGroup { get; set; }

        [Column(DbType = "nvarchar(400) NULL", UpdateCheck = UpdateCheck.Never)]
        public string BmpLogo { get; set; }

        [Column(DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Colour { get; set; }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool EpayEnabled { get; set; }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool IsBundle { get; set; }

        [Column(DbType = "nvarchar(10) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SpeedButtonRegion { get; set; }

        [Column(DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal GST { get; set; }

        [Column(DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string AccountRef { get; set; }


        [Column(UpdateCheck = UpdateCheck.Never)]
        public bool EpayGiftCardEnabled { get; set; }

        [Column(DbType = "bit NULL", UpdateCheck = UpdateCheck.Never)]
        public bool? GiftCardEnabled { get; set; }

        [Column(Name = "CreatedDate", DbType = "datetime NOT NULL DEFAULT getdate()", UpdateCheck = UpdateCheck.Never)]
        public DateTime CreatedDate { get; set; }

        [Column(Name = "ModifiedDate", DbType = "datetime NOT NULL DEFAULT getdate()", UpdateCheck = UpdateCheck.Never)]
        public DateTime ModifiedDate { get; set; }

        [Column(Name = "MinQty", DbType = "int NOT NULL DEFAULT (0)", UpdateCheck = UpdateCheck.Never)]
        public int MinQty { get; set; }

        [Column(Name = "ReconcileInd", DbType = "bit NOT NULL default(0)", UpdateCheck = UpdateCheck.Never)]
        public bool ReconcileIndicator { get; set; }

        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }
        /// <summary>
        /// Matches rows whose speed-button region is neither null nor empty.
        /// </summary>
        public static Expression<Func<RefProductGroup, bool>> IsSpeedButton()
        {
            return d => d.SpeedButtonRegion != string.Empty && d.SpeedButtonRegion != null;
        }

        /// <summary>
        /// A null name gets its own branch so the expression holds a literal null comparison, which
        /// LINQ to SQL can render as an IS NULL test against Cat0.
        /// </summary>
        public static Expression<Func<RefProductGroup, bool>> MasterCategoryNameIs(string name)
        {
            if (name == null) return d => d.Cat0 == null;
            return d => d.Cat0 == name;
        }

        /// <summary>
        /// Compares trimmed, lower-cased names, so " Phones " matches a stored "PHONES"; an empty
        /// argument matches only blank names.
        /// </summary>
        public static Expression<Func<RefProductGroup, bool>> NameIs(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                name = name.Trim().ToLower();
            }

            return d => d.ProdGroup.Trim().ToLower() == name;
        }

        /// <summary>
        /// Blank entries are dropped and the rest are normalised, so [" Apple ", null, "SONY"]
        /// becomes ["apple", "sony"]. ToList fixes the list before the expression captures it, and
        /// an empty result matches no row.
        /// </summary>
        public static Expression<Func<RefProductGroup, bool>> NamesAre(IEnumerable<string> names)
        {
            names = names.Where(d => !string.IsNullOrEmpty(d))
                .Select(d => d.Trim().ToLower())
                .ToList();

            return d => names.Contains(d.ProdGroup.Trim().ToLower());
        }

        /// <summary>
        /// Selects a product category object constructed from properties of this object.
        /// </summary>
        /// <returns></returns>
        public static Expression<Func<RefProductGroup, ProductCategory>> GetProductCategory()
        {
            return d => ProductCategory.Parse(d);
        }

        /// <summary>
        /// Filters by the enum member's name as stored text; Enum.GetName returns null for a value
        /// that is not a defined member.
        /// </summary>
        public static Expression<Func<RefProductGroup, bool>> SpeedButtonRegionIs(SpeedButtonRegion region)
        {
            var strRegion = Enum.GetName(typeof(SpeedButtonRegion), region);
            return d => d.SpeedButtonRegion == strRegion;
        }
    }
}
