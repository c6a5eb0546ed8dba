/*
 * Maps tbldocketprintersubcategoryconfiguration, whose rows name a subcategory and hold category
 * and configuration ids as text, with created, last-updated and UTC modified times. The predicate
 * class builds expression trees that pick rows by ID, or by a category or configuration id given
 * as an int. It also picks rows changed on or after a local or UTC time.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "tbldocketprintersubcategoryconfiguration")]
    public class DocketPrinterSubCategoryConfiguration
    {
        [Column(Name = "id", DbType = "int  identity(1,1) primary key", UpdateCheck = UpdateCheck.Never,IsPrimaryKey = true,IsDbGenerated = true)]
        public int ID { get; set; }

        /// <summary>
        /// This id is stored as nvarchar text, so numeric lookups below compare against the
        /// number's string form.
        /// </summary>
        [Column(Name = "categoryid", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string CategoryID { get; set; }

        [Column(Name = "configurationid", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string ConfigurationID { get; set; }

        [Column(Name = "subcategoryname", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string SubCategoryName { get; set; }

        [Column(Name = "createddate", DbType = "datetime  not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime CreatedDate { get; set; }

        [Column(Name = "lastupdated", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public DateTime? LastUpdated { get; set; }

        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }
    }

    public class DocketPrinterSubCategoryConfigurationPredicate
    {
        public static System.Linq.Expressions.Expression<Func<DocketPrinterSubCategoryConfiguration, bool>> IsIdExists(int recordcode)
        {
            return (System.Linq.Expressions.Expression<Func<DocketPrinterSubCategoryConfiguration, bool>>)((o) => o.ID == recordcode);
        }

        public static System.Linq.Expressions.Expression<Func<DocketPrinterSubCategoryConfiguration, bool>> IsCategoryCodeExists(int categorycode)
        {
            // categorycode is turned into its decimal text before comparing, so 7 matches a stored
            // "7" but not "07" or " 7".
            return (System.Linq.Expressions.Expression<Func<DocketPrinterSubCategoryConfiguration, bool>>)((i) => i.CategoryID == categorycode.ToString());
        }

        public static System.Linq.Expressions.Expression<Func<DocketPrinterSubCategoryConfiguration, bool>> IsConfigurationCodeExists(int configurationCode)
        {
            // This uses the same int-to-text conversion as IsCategoryCodeExists, so the stored
            // ConfigurationID must be exactly the plain digits of configurationCode.
            return (System.Linq.Expressions.Expression<Func<DocketPrinterSubCategoryConfiguration, bool>>)((i) => i.ConfigurationID == configurationCode.ToString());
        }

        public static System.Linq.Expressions.Expression<Func<DocketPrinterSubCategoryConfiguration, bool>> IsLastModifiedDateGreate(DateTime requesteddate)
        {
            // Rows with a null LastUpdated fail the lifted comparison and are left out.
            return (System.Linq.Expressions.Expression<Func<DocketPrinterSubCategoryConfiguration, bool>>)((m) => m.LastUpdated >= requesteddate);
        }

        public static System.Linq.Expressions.Expression<Func<DocketPrinterSubCategoryConfiguration, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            // The stored value's date and time fields are rebuilt at offset zero and
            // sub-millisecond ticks are dropped, so the stored offset is ignored. A value equal to
            // systemctiondateutc still matches.
            return (System.Linq.Expressions.Expression<Func<DocketPrinterSubCategoryConfiguration, bool>>)((n) => new DateTimeOffset(n.ModifiedDateUTC.Year, n.ModifiedDateUTC.Month, n.ModifiedDateUTC.Day, n.ModifiedDateUTC.Hour, n.ModifiedDateUTC.Minute, n.ModifiedDateUTC.Second, n.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= systemctiondateutc);
        }
    }
}
