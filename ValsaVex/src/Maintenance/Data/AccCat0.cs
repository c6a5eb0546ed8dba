/*
 * Maps one row of the AccCat0 table for LINQ to SQL. The nullable DateCreated column is stored in
 * a private field and exposed as a non-nullable DateTime, and UpdateCheck.Never keeps these
 * columns out of concurrency checks.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.Maintenance.Data
{
    /// <summary>
    /// ID is an identity column starting at 1. The database fills it in on insert.
    /// </summary>
    [Table(Name = "AccCat0")]
    public class AccCat0
    {
        [Column(Name = "ID", DbType = "int IDENTITY(1,1) NOT NULL", IsPrimaryKey = true, IsDbGenerated = true)]
        public int ID { get; set; }

        /// <summary>
        /// The attribute sits on the private field, so LINQ to SQL reads and writes the nullable
        /// value directly and keeps database nulls.
        /// </summary>
        [Column(Name = "DateCreated", DbType = "smalldatetime NULL", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        private DateTime? _dateCreated;

        public DateTime DateCreated
        {
            // A null column reads as default(DateTime), which callers cannot tell apart from a
            // stored value.
            get { return _dateCreated.GetValueOrDefault(); }
            // The setter always stores a non-null value, so this property never writes null back.
            set { _dateCreated = value; }
        }

        /// <summary>
        /// The column is not marked IsDbGenerated, so inserts send this property's value rather
        /// than relying on the SQL default.
        /// </summary>
        [Column(Name = "ModifiedDate", DbType = "datetime not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime ModifiedDate { get; set; }

        [Column(Name = "ModifiedDateUTC", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }

        /// <summary>
        /// The Description column holds at most 15 characters.
        /// </summary>
        [Column(Name = "Description", DbType = "nvarchar(15) NULL", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public string Description { get; set; }
    }
}
