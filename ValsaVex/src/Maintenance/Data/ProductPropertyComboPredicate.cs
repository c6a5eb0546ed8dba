/*
 * Builds LINQ to SQL filter expressions over ProductPropertyCombo rows. The barcode filters use
 * SqlMethods.Like, which works only when translated into SQL, so these expressions cannot be
 * compiled and run against objects in memory. The other filters compare the segment code, the key
 * and the modification times.
 */
namespace ValsaVex.Maintenance.Data
{
    #region Using directive 
    using System;
    using System.Linq.Expressions;

    using ValsaVex.Maintenance.Data;
    using System.Data.Linq.SqlClient;
    #endregion
    public class ProductPropertyComboPredicate
    {
        //Checks the Parentbarcode already exists.
        public static Expression<Func<ProductPropertyCombo, bool>> IsbarcodeExists(string barcode)
        {
            // The argument is a LIKE pattern, so % and _ act as wildcards: ABC% matches ABC123,
            // and A_C matches ABC. A barcode that itself contains % or _ can therefore match other
            // barcodes.
            return l => SqlMethods.Like((l.ProductParentBarcode), barcode);
        }

        //Check the Segment Code is Not Zero.
        public static Expression<Func<ProductPropertyCombo, bool>> IsSegmentCodeNotZero()
        {
            // Takes no argument and keeps rows whose segment code was set to something other than
            // the default of 0.
            return o => o.ParentSegmentCode != 0;
        }


        public static Expression<Func<ProductPropertyCombo, bool>> isPropertyCodeExists(int codevalue)
        {
            return i => i.ComboId == codevalue;
        }

        //Check the Product Parent Barcode Exists.
        public static Expression<Func<ProductPropertyCombo, bool>> IsParentBarCode(string parentbarcode)
        {
            return i => SqlMethods.Like((i.ProductParentBarcode), parentbarcode);
        }

        //Check the Combo Barcode Exist.
        public static Expression<Func<ProductPropertyCombo, bool>> IsComboBarCodeExists(string combobarcode)
        {
            return l => SqlMethods.Like((l.ComboProductBarcode), combobarcode);
        }

        //Check the Segment Code Exists.
        public static Expression<Func<ProductPropertyCombo, bool>> IsSegementCodeExists(int segmentcode)
        {
            return m => m.ParentSegmentCode == segmentcode;
        }

        //Check the Last Modified Date..
        public static Expression<Func<ProductPropertyCombo, bool>> isLastModifiedDateGreate(DateTime dateTime)
        {
            // LastUpdated is nullable, so rows with no value are excluded.
            return i => i.LastUpdated >= dateTime;
        }

        //Check the Modified Date in UTC
        public static Expression<Func<ProductPropertyCombo, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            // A zero offset replaces the stored one, and the sub-millisecond digits are dropped
            // before comparing.
            return l => new DateTimeOffset(l.ModifiedDateUTC.Year,
                              l.ModifiedDateUTC.Month,
                              l.ModifiedDateUTC.Day,
                              l.ModifiedDateUTC.Hour,
                              l.ModifiedDateUTC.Minute,
                              l.ModifiedDateUTC.Second,
                              l.ModifiedDateUTC.Millisecond, new TimeSpan(0L)) >= systemctiondateutc;
        }
    }
}
