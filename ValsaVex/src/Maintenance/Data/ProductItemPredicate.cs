/*
 * Builds LINQ to SQL filter expressions over ProductItem rows by barcode, item name, key and
 * modification time. Three of them are internal to the assembly.
 */
namespace ValsaVex.Maintenance.Data
{
    using System;
    
    using System.Linq.Expressions;

    public class ProductItemPredicate
    {
        //Check the Lastmodifieddate is Exists or not.
        public static Expression<Func<ProductItem, bool>> isLastModifiedDateGreater(DateTime daterequest)
        {
            // Keeps rows at or after the given time.
            return i => i.LastUpdated >= daterequest;
        }

        public static Expression<Func<ProductItem, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            // Rebuilds the modification time from its parts with a zero offset, so its stored
            // offset and any sub-millisecond part are ignored.
            return k => new DateTimeOffset(k.ModifiedDateUTC.Year,
                              k.ModifiedDateUTC.Month,
                              k.ModifiedDateUTC.Day,
                              k.ModifiedDateUTC.Hour,
                              k.ModifiedDateUTC.Minute,
                              k.ModifiedDateUTC.Second,
                              k.ModifiedDateUTC.Millisecond, new TimeSpan(0L)) >= systemctiondateutc;
        }

        //Check the Barcode is Exists or not.
        internal static Expression<Func<ProductItem, bool>> IsBarcodeExists(string barcode)
        {
            // Compares exactly, without the lower-casing that IsItemNameExists applies, so any
            // handling of case is left to the database collation.
            return i => i.ItemBarcode == barcode;
        }


        //Check the ProductName is Exists or not.
        internal static Expression<Func<ProductItem, bool>> IsItemNameExists(string itemname)
        {
            return i => i.ItemName.ToLower() == itemname.ToLower();
        }

        //Check the Code is Exists or not.
        internal static Expression<Func<ProductItem, bool>> isCodeExists(int code)
        {
            return o => o.Code == code;
        }
    }
}
