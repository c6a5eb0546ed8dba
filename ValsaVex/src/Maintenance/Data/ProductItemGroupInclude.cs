/*
 * Maps rows of tblproductItemgroupinclude for LINQ to SQL. Each row places one product item,
 * identified by barcode, into a group at a sort position. A row keeps both the group's code and
 * its name, and ProductItemGroupIncludePredicate can match on either, as well as on barcode and
 * modification time. Non-key columns skip the optimistic concurrency check, as they do in the
 * other mapped tables.
 */
namespace ValsaVex.Maintenance.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    [global::System.Data.Linq.Mapping.TableAttribute(Name = "tblproductItemgroupinclude")]
    public class ProductItemGroupInclude
    {
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "code", DbType = "int identity(1,1) primary key not null", IsDbGenerated = true, IsPrimaryKey = true)]
        public int Code { get; set; }

        /// <summary>
        /// The property is GroupID but the column is groupcode, so queries written against GroupID,
        /// as in IsGoupCodeEquals, are translated to groupcode.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "groupcode", DbType = "int not null", UpdateCheck = UpdateCheck.Never)]
        public int GroupID { get; set; }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "groupname", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string GroupName { get; set; }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "productitembarcode", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string ProductItemBarCode { get; set; }


        /// <summary>
        /// The database default of 0 applies only when an insert leaves the column out. LINQ to SQL
        /// sends the property's value, which is also 0 unless it was set.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "sortorder", DbType = "int not null default(0)", UpdateCheck = UpdateCheck.Never)]
        public int SortOrder { get; set; }
        #region common properies.
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "createdby", DbType = "nvarchar(max) constraint " + " DF_tblproductItemgroupinclude_createdby NOT NULL default('')", UpdateCheck = UpdateCheck.Never)]
        public string CreatedBy
        {
            get;
            set;
        }

        [Column(Name = "createddate", DbType = "datetime constraint DF_tblproductItemgroupinclude_createddate not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime CreatedDate
        {
            get;
            set;
        }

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
        #endregion
    }
}
