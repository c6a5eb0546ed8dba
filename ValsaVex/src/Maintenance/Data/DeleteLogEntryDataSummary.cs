/*
 * Maps tbldeletedlogentry, where each row names a deleted object and its record number and keeps
 * local and UTC action times. The predicate class builds expression-tree filters that select
 * entries deleted on or after a given local or UTC time.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "tbldeletedlogentry")]
    public class DeleteLogEntryDataSummary
    {
        [Column(Name = "code", DbType = "int identity(1,1) primary key not null", UpdateCheck = UpdateCheck.Never,IsPrimaryKey = true,IsDbGenerated = true)]
        public int Code { get; set; }

        [Column(Name = "recordnumber", DbType = "int not null", UpdateCheck = UpdateCheck.Never)]
        public int RecordNumber { get; set; }

        [Column(Name = "deletedobjectname", DbType = "varchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string DeletedObjectName { get; set; }

        [Column(Name = "actiondate", DbType = "datetime not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime ActionDate { get; set; }

        [Column(Name = "actiondateUTC", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ActionDateUTC { get; set; }

    }

    public class DeleteLogEntryDataSummaryPredicate
    {
        public static System.Linq.Expressions.Expression<Func<DeleteLogEntryDataSummary, bool>> isCreatedDateGreater(DateTime systemdate)
        {
            // The comparison is inclusive, so an entry logged exactly at systemdate matches.
            return (System.Linq.Expressions.Expression<Func<DeleteLogEntryDataSummary, bool>>)((o) => o.ActionDate >= systemdate);
        }

        public static System.Linq.Expressions.Expression<Func<DeleteLogEntryDataSummary, bool>> isCreatedDateGreaterUTC(DateTimeOffset sysntemactiondateutc)
        {
            // The stored value's clock fields are rebuilt with a zero offset and sub-millisecond
            // ticks are dropped. A stored 10:00 at +02:00 is therefore compared as 10:00 UTC, two
            // hours later than its real instant. Equality still counts as a match.
            return (System.Linq.Expressions.Expression<Func<DeleteLogEntryDataSummary, bool>>)((o) => new DateTimeOffset(o.ActionDateUTC.Year, o.ActionDateUTC.Month, o.ActionDateUTC.Day, o.ActionDateUTC.Hour, o.ActionDateUTC.Minute, o.ActionDateUTC.Second, o.ActionDateUTC.Millisecond, TimeSpan.Zero) >= sysntemactiondateutc);
        }
    }
}
