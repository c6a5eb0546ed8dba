/*
 * Maps tblTimeSheetReferences to an entity with a name, a description, an active flag and a
 * creator with a creation time. The database generates ID on insert, and UpdateCheck.Never leaves
 * the other columns out of update conflict checks.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "tblTimeSheetReferences")]
    public class TimeSheetReferences
    {
        [Column(DbType = "int identity(1,1)", IsDbGenerated = true, IsPrimaryKey = true, Name = "Id")]
        public int ID { get; set; }

        /// <summary>
        /// The DbType text, including the empty-string and getdate() defaults, describes the column
        /// schema. Inserts through this mapping still send each property's value.
        /// </summary>
        [Column(Name = "Name", DbType = "nvarchar(max) not null default('')", UpdateCheck = UpdateCheck.Never)]
        public string Name { get; set; }


        [Column(Name = "Description", DbType = "nvarchar(max) not null default('')", UpdateCheck = UpdateCheck.Never)]
        public string Description { get; set; }

        /// <summary>
        /// Defaults to 0, so a row created with that default is inactive.
        /// </summary>
        [Column(Name = "Active", DbType = "bit  not null default(0)", UpdateCheck = UpdateCheck.Never)]
        public bool Active { get; set; }

        [Column(Name = "CreatedBy", DbType = "nvarchar(max) not null default('')", UpdateCheck = UpdateCheck.Never)]
        public string CreatedBy { get; set; }

        [Column(Name = "createdDate", DbType = "datetime not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime CreatedDate { get; set; }

    }
}
