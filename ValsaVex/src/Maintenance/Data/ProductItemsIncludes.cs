/*
 * Maps rows of tblproductstandardincludes for LINQ to SQL. Each row pairs a catalogue barcode with
 * a product item barcode and a sort position, plus audit columns. ProductItemsIncludesPredicate
 * finds rows by key, by either barcode after trimming, or by modification time. Non-key columns
 * use UpdateCheck.Never, so updates and deletes locate the row by its key only.
 */
namespace ValsaVex.Maintenance.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    [global::System.Data.Linq.Mapping.TableAttribute(Name = "tblproductstandardincludes")]
    public class ProductItemsIncludes
    {
        /// <summary>
        /// The database identity assigns this value on insert, and LINQ to SQL reads it back after
        /// SubmitChanges.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "code", DbType = "int identity(1,1) primary key not null",IsDbGenerated =true,IsPrimaryKey =true)]
        public int Code { get; set; }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "cataloguebarcode", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string CatalogueBarcode { get; set; }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "productitembarcode", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string ProductItemBarCode { get; set; }

        /// <summary>
        /// The default of 0 applies only to inserts that leave the column out.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "sortorder",DbType ="INT NOT NULL DEFAULT(0)",UpdateCheck =UpdateCheck.Never)]
        public int SortOrder { get; set; }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "createdby", DbType = "nvarchar(max) constraint " + " DF_tblproductstandardincludes_createdby NOT NULL default('')", UpdateCheck = UpdateCheck.Never)]
        public string CreatedBy
        {
            get;
            set;
        }

        [Column(Name = "createddate", DbType = "datetime constraint DF_tblproductstandardincludes_createddate not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime CreatedDate
        {
            get;
            set;
        }

        /// <summary>
        /// Stays null until the row is first updated, and the date filter excludes the row while it
        /// is null.
        /// </summary>
        [Column(Name = "lastupdated", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public System.Nullable<System.DateTime> LastUpdated
        {
            get;
            set;
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTimeOffset ModifiedDateUTC
        {
            get;
            set;
        }
    }
}
