/*
 * Maps tblResourceHeader for LINQ to SQL, one row per resource header. Each property's Column Name
 * gives the database column it reads and writes.
 */
using System;
using System.Data.Linq.Mapping;

namespace ValsaVex.Booking.Data
{
    [Table(Name = "tblResourceHeader")]
    public class TblResourceHeader
    {

        /// <summary>
        /// The key is generated by the database and read back into this property after an insert.
        /// </summary>
        [Column(Name = "RHeaderID", DbType = "int not null", IsDbGenerated = true, IsPrimaryKey = true, CanBeNull = false)]
        public int ResoruceHeaderID
        { get; set; }

        [Column(Name = "RHName")]
        public string ResourceHeaderName
        { get; set; }

        [Column(Name = "RHDescription")]
        public string ResourceHeaderDescription
        { get; set; }
        [Column(Name = "RHColour")]
        public string ResourceColour
        { get; set; }

        /// <summary>
        /// The DbType defaults describe the column. These columns are not IsDbGenerated, so an
        /// insert sends the property's own value, such as 0 or false.
        /// </summary>
        [Column(Name = "resourcetype", DbType = "int not null default(0)")]
        public int ResourceType
        { get; set; }
        [Column(Name = "docketprint", DbType = "bit not null default(0)", UpdateCheck = UpdateCheck.Never)]
        public bool DocketPrint
        { get; set; }
        /// <summary>
        /// CreatedDate, LastUpdated and ModifiedDateUTC skip update checks.
        /// </summary>
        [Column(Name = "Createddate", DbType = "datetime not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime? CreatedDate { get; set; }
        [Column(Name = "LastUpdated", DbType = "datetime null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime? LastUpdated { get; set; }

        /// <summary>
        /// The property cannot be null, so a new object that never sets it sends
        /// default(DateTimeOffset) on insert.
        /// </summary>
        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }
    }
}
