/*
 * Maps rows of tblProductComboList for LINQ to SQL. Each row ties a combo barcode to a parent
 * barcode and holds an optional property list text, a retail price, a tax amount, a parent segment
 * code, and creation and modification times. ProductPropertyComboPredicate matches rows on these
 * barcodes with SQL LIKE, and also on segment code, key and modification time.
 */
namespace ValsaVex.Maintenance.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    [global::System.Data.Linq.Mapping.TableAttribute(Name = "tblProductComboList")]
    public class ProductPropertyCombo
    {

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "comboid", DbType = "int identity (1,1) primary key not null",IsPrimaryKey = true,IsDbGenerated =true)]
        public int ComboId { get; set; }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "combobarcode",DbType ="nvarchar(max) not null",UpdateCheck =UpdateCheck.Never)]
        public string ComboProductBarcode { get; set; }

        /// <summary>
        /// Although the column is named parentbarcodeid, the value is text and is matched against
        /// barcodes.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "parentbarcodeid", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string ProductParentBarcode { get; set; }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "productproperylist", DbType = "nvarchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string ProductComboCategoryList { get; set; }

        /// <summary>
        /// decimal(9,2) keeps two decimal places and at most seven digits before the point, so the
        /// largest value it can store is 9999999.99.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "rrp",DbType = "decimal(9,2) not null",UpdateCheck =UpdateCheck.Never)]
        public decimal RetailPrice { get; set; }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "taxamount", DbType = "DECIMAL(9,2) NOT NULL DEFAULT(0)", UpdateCheck = UpdateCheck.Never)]
        public decimal TaxAmount { get; set; }

        /// <summary>
        /// Zero is the default, and IsSegmentCodeNotZero filters it out.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "ParentSegmentCode",DbType ="int not null default(0)",UpdateCheck =UpdateCheck.Never)]
        public int ParentSegmentCode { get; set; }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "CreatedDate", DbType = "datetime null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Nullable, with a getdate() default. Rows where it stays null drop out of the
        /// modified-date filter.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "LastUpdated", DbType = "datetime null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime? LastUpdated { get; set; }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTimeOffset ModifiedDateUTC
        {
            get;
            set;
        }
    }
}
