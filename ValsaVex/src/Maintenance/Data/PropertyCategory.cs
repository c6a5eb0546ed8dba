/*
 * Maps tblProductPropertylist to PropertyCategory. Each row holds a name, an active flag, a sort
 * index and creation and modification times in local and UTC form, which the predicates use for
 * name lookups and change tracking.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "tblProductPropertylist")]
    public class PropertyCategory
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "int identity(1,1) not null", Name = "propertyid")]
        public int Code { get; set; }

        [Column(DbType = "nvarchar(max) null", Name = "propertyname",
            UpdateCheck = UpdateCheck.Never)]
        public string ShortName { get; set; }

        [Column(DbType = "bit default(0) not null", Name = "active",
            UpdateCheck = UpdateCheck.Never)]
        public bool Active { get; set; }

        [Column(DbType = "int not null default(0)", Name = "OrderIndex",
           UpdateCheck = UpdateCheck.Never)]
        public int OrderIndex { get; set; }

        /// <summary>
        /// UpdateCheck.Always puts the original CreateDate and ModifiedDate into the WHERE clause
        /// of updates. If another writer changed either value, the update finds no row and raises a
        /// change conflict.
        /// </summary>
        [Column(DbType = "datetime NOT NULL DEFAULT (getdate())", Name = "CreateDate", UpdateCheck = UpdateCheck.Always)]
        public DateTime CreateDate { get; set; }

        [Column(DbType = "datetime NOT NULL DEFAULT (getdate())", Name = "ModifiedDate", UpdateCheck = UpdateCheck.Always)]
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Defaults to GETUTCDATE() and is not checked on update; predicates compare it against a
        /// caller's UTC cut-off.
        /// </summary>
        [Column(DbType = "datetimeoffset(7) not null default(GETUTCDATE())", Name = "modifieddateutc", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }
    }
}
