/*
 * Maps rows of tblProductPropertyCategoryList for LINQ to SQL. Each row holds a property name and
 * a category name under a parent code, with creation, modification and UTC modification times.
 * ProductPropertyCategoryListPredicate filters these rows by key, parent code, name and time.
 */
namespace ValsaVex.Maintenance.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    [global::System.Data.Linq.Mapping.TableAttribute(Name = "tblProductPropertyCategoryList")]
    public class ProductPropertyCategoryList
    {
        /// <summary>
        /// IsPrimaryKey marks this as the key for LINQ to SQL, even though the DbType text declares
        /// no primary key constraint.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name ="code",DbType ="int identity(1,1) not null",IsPrimaryKey = true,IsDbGenerated =true)]
        public int Code { get; set; }

        [Column(Name = "propertyname", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string PropertyName
        {
            get;
            set;
        }

        [Column(Name = "propertyparentcode",  DbType = "int not null", UpdateCheck = UpdateCheck.Never)]
        public int PropertyParentCode
        {
            get;
            set;
        }

        [Column(Name = "propertycatname", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string CategoryName
        {
            get;
            set;
        }

        [Column(Name = "CreatedDate", DbType = "datetime not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime CreatedDate
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike LastUpdated in the other tables, this time is not nullable, so every row takes
        /// part in the modified-date filter.
        /// </summary>
        [Column(Name = "ModifiedDate", DbType = "datetime not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime ModifiedDate
        {
            get;
            set;
        }

        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTimeOffset ModifiedDateUTC
        {
            get;
            set;
        }
    }
}
