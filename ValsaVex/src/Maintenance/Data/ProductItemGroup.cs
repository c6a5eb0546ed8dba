/*
 * Maps rows of the tblproductextraadditiongroup table to objects for LINQ to SQL. Each row has a
 * database-generated key, a required group name and an optional description, plus columns for the
 * creator, the creation time, the last update and the last UTC modification.
 * ProductItemGroupPredicate builds the filters used to query these rows. Every non-key column sets
 * UpdateCheck.Never, so LINQ to SQL finds the row for an update or delete by its key alone; a
 * change to another column since the read does not make it fail.
 */
namespace ValsaVex.Maintenance.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    [global::System.Data.Linq.Mapping.TableAttribute(Name = "tblproductextraadditiongroup")]
    public class ProductItemGroup
    {
        /// <summary>
        /// IsDbGenerated leaves the value to the identity column: LINQ to SQL omits it on insert
        /// and reads the new key back after SubmitChanges.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "code", DbType = "int identity(1,1) primary key not null", IsDbGenerated = true,IsPrimaryKey =true)]
        public int Code
        {
            get;
            set;
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "groupname", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string GroupName
        {
            get;
            set;
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "groupdescription", DbType = "nvarchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string GroupDescription
        {
            get;
            set;
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "createdby", DbType = "nvarchar(max) constraint " + " DF_tblproductextraadditiongroup_createdby NOT NULL default('')", UpdateCheck = UpdateCheck.Never)]
        public string CreatedBy
        {
            get;
            set;
        }

        [Column(Name = "createddate", DbType = "datetime constraint DF_tblproductextraadditiongroup_createddate not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime CreatedDate
        {
            get;
            set;
        }

        [Column(Name = "lastupdated", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime? LastUpdated
        {
            get;
            set;
        }

        /// <summary>
        /// The predicates rebuild this value with a zero offset before comparing it.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTimeOffset ModifiedDateUTC
        {
            get;
            set;
        }
    }
}
