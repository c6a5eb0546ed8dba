/*
 * Maps tbldocketprintercategoryconfiguration, whose rows tie a category name to a configuration id
 * and keep created, last-updated and UTC modified times. The predicate class supplies
 * expression-tree filters that select rows by ID or configuration id. It also selects rows changed
 * on or after a given local or UTC time.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "tbldocketprintercategoryconfiguration")]
    public class DocketPrinterCategoryConfiguration
    {
        [Column(Name = "id", DbType = "int identity(1,1) primary key", UpdateCheck = UpdateCheck.Never,IsDbGenerated = true,IsPrimaryKey = true)]
        public int ID { get; set; }

        [Column(Name = "configurationid", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string ConfigurationID { get; set; }

        [Column(Name = "categoryname", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string CategoryName { get; set; }

        [Column(Name = "createddate", DbType = "datetime  not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// This value stays null until a row is updated, which keeps never-updated rows out of
        /// IsLastModifiedDateGreate.
        /// </summary>
        [Column(Name = "lastupdated", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public DateTime? LastUpdated { get; set; }

        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }
    }

    class DocketPrinterCategoryConfigurationPredicate
    {
        public static System.Linq.Expressions.Expression<Func<DocketPrinterCategoryConfiguration, bool>> IsIdExists(int recordcode)
        {
            // ID is the identity primary key, so at most one row matches.
            return (System.Linq.Expressions.Expression<Func<DocketPrinterCategoryConfiguration, bool>>)((i) => i.ID == recordcode);
        }

        public static System.Linq.Expressions.Expression<Func<DocketPrinterCategoryConfiguration, bool>> IsConfigCodeExists(string configCode)
        {
            return (System.Linq.Expressions.Expression<Func<DocketPrinterCategoryConfiguration, bool>>)((o) => o.ConfigurationID == configCode);
        }

        public static System.Linq.Expressions.Expression<Func<DocketPrinterCategoryConfiguration, bool>> IsLastModifiedDateGreate(DateTime requesteddate)
        {
            // LastUpdated is nullable, so the comparison is lifted. A null LastUpdated gives false
            // and the row is excluded, matching SQL, where NULL >= value is not true.
            return (System.Linq.Expressions.Expression<Func<DocketPrinterCategoryConfiguration, bool>>)((o) => o.LastUpdated >= requesteddate);
        }

        public static System.Linq.Expressions.Expression<Func<DocketPrinterCategoryConfiguration, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            // As in the other UTC filters, the stored clock fields are reinterpreted at offset
            // zero with ticks below one millisecond dropped. The comparison is then inclusive.
            return (System.Linq.Expressions.Expression<Func<DocketPrinterCategoryConfiguration, bool>>)((x) => new DateTimeOffset(x.ModifiedDateUTC.Year, x.ModifiedDateUTC.Month, x.ModifiedDateUTC.Day, x.ModifiedDateUTC.Hour, x.ModifiedDateUTC.Minute, x.ModifiedDateUTC.Second, x.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= systemctiondateutc);
        }
    }
}
