/*
 * Maps tbldocketprinterconfiguration, where each printer entry holds its name, printer id, branch
 * code and name, a cash drawer flag, and created, last-updated and UTC modified times. The public
 * predicate class builds expression trees that select a row by ID. It also selects rows changed on
 * or after a given local or UTC time.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "tbldocketprinterconfiguration")]
    public class DocketPrinterConfiguration
    {
        /// <summary>
        /// IsDbGenerated makes LINQ to SQL read the identity value back after an insert rather than
        /// sending it.
        /// </summary>
        [Column(Name = "id", DbType = "int identity(1,1)", IsDbGenerated = true, IsPrimaryKey = true)]
        public int ID { get; set; }

        [Column(Name = "printername", DbType = "nvarchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string PrinterName { get; set; }

        [Column(Name = "branchcode", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string BranchCode { get; set; }

        [Column(Name = "branchname", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string BranchName { get; set; }

        [Column(Name = "printerid", DbType = "nvarchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string PrinterIdentification { get; set; }

        /// <summary>
        /// This is a non-null bit column with a database default of 0, which is false.
        /// </summary>
        [Column(Name = "iscashdraweropen", DbType = "bit not null default(0)", UpdateCheck = UpdateCheck.Never)]
        public bool IsCashDrawerOpen { get; set; }

        [Column(Name = "createddate", DbType = "datetime  not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime CreatedDate { get; set; }
        
        [Column(Name = "lastupdated", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public DateTime? LastUpdated { get; set; }

        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }
    }

    public class DocketPrinterConfigurationPredicate
    {
        public static System.Linq.Expressions.Expression<Func<DocketPrinterConfiguration, bool>> IsIdExists(int recorid)
        {
            // ID is the identity key, so at most one row matches.
            return (System.Linq.Expressions.Expression<Func<DocketPrinterConfiguration, bool>>)((i) => i.ID == recorid);
        }

        public static System.Linq.Expressions.Expression<Func<DocketPrinterConfiguration, bool>> IsLastModifiedDateGreate(DateTime requestdate)
        {
            // A null LastUpdated makes the lifted >= false, so printers that were never updated
            // are not returned.
            return (System.Linq.Expressions.Expression<Func<DocketPrinterConfiguration, bool>>)((i) => i.LastUpdated >= requestdate);
        }

        public static System.Linq.Expressions.Expression<Func<DocketPrinterConfiguration, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            // The stored clock time is compared as if it were UTC and truncated to milliseconds.
            // The comparison against systemctiondateutc is inclusive.
            return (System.Linq.Expressions.Expression<Func<DocketPrinterConfiguration, bool>>)((b) => new DateTimeOffset(b.ModifiedDateUTC.Year, b.ModifiedDateUTC.Month, b.ModifiedDateUTC.Day, b.ModifiedDateUTC.Hour, b.ModifiedDateUTC.Minute, b.ModifiedDateUTC.Second, b.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= systemctiondateutc);
        }

    }
}
