/*
 * Builds expression trees, not delegates, that filter ProductItemGroupInclude rows, so LINQ to SQL
 * can turn each one into a SQL WHERE condition when it is passed to Where on the mapped table.
 * Each method captures its arguments, and the query sends them as parameters. Name and barcode
 * matches lower-case both sides, which makes the comparison ignore case. The list and code filters
 * compare values as they are.
 */
namespace ValsaVex.Maintenance.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    public class ProductItemGroupIncludePredicate
    {
        public static Expression<Func<ProductItemGroupInclude,bool>> IsCodeExists(int code)
        {
            return o => o.Code == code;
        }

        public static Expression<Func<ProductItemGroupInclude, bool>> IsGroupNameExists(string groupname)
        {
            return g => g.GroupName.ToLower() == groupname.ToLower();
        }

        public static Expression<Func<ProductItemGroupInclude, bool>> IsProductBarcodeExists(string productitembarcode)
        {
            return m => m.ProductItemBarCode.ToLower() == productitembarcode.ToLower();
        }

        public static Expression<Func<ProductItemGroupInclude, bool>> IsProductItemBarcodeAndGroupNameExists(string groupname,string itembarcode)
        {
            return n => n.GroupName.ToLower() == groupname.ToLower() &&
                n.ProductItemBarCode.ToLower() == itembarcode.ToLower();
        }

        //Check the Last Modified Date..
        public static Expression<Func<ProductItemGroupInclude, bool>> isLastModifiedDateGreater(DateTime modifieddate)
        {
            // LastUpdated is nullable, so rows that were never updated compare as false and are
            // left out.
            return i => i.LastUpdated >= modifieddate;
        }

        //Check the Modified Date in UTC
        public static Expression<Func<ProductItemGroupInclude, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            // Rebuilds the stored value from its parts with a zero offset, which drops the stored
            // offset and any digits below a millisecond. For example, a row stored as
            // 10:30:00.1234567 +02:00 is compared as 10:30:00.123 +00:00.
            return i => new DateTimeOffset(i.ModifiedDateUTC.Year,
                              i.ModifiedDateUTC.Month,
                              i.ModifiedDateUTC.Day,
                              i.ModifiedDateUTC.Hour,
                              i.ModifiedDateUTC.Minute,
                              i.ModifiedDateUTC.Second,
                              i.ModifiedDateUTC.Millisecond, new TimeSpan(0L)) >= systemctiondateutc;
        }

        public static Expression<Func<ProductItemGroupInclude, bool>> IsBarCodeListExists(List<string> listofbarcoder)
        {
            // Matches barcodes exactly, without lower-casing. An empty list matches no rows.
            return o => listofbarcoder.Contains(o.ProductItemBarCode);
        }

        public static Expression<Func<ProductItemGroupInclude, bool>> IsGoupCodeEquals(int groupcode)
        {
            return l => l.GroupID == groupcode;
        }
    }
}
