/*
 * Builds expression trees that LINQ to SQL translates into WHERE conditions over
 * ProductItemsIncludes rows. The barcode filters trim the stored value, so leading or trailing
 * spaces in the database do not stop a match. Unlike the group filters, they do not change case.
 * The class is internal, so only this assembly can use it.
 */
namespace ValsaVex.Maintenance.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    internal class ProductItemsIncludesPredicate
    {
        public static Expression<Func<ProductItemsIncludes, bool>> isLastModifiedDateGreater(DateTime daterequest)
        {
            return i => i.LastUpdated >= daterequest;
        }

        public static Expression<Func<ProductItemsIncludes, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            return o => new DateTimeOffset(o.ModifiedDateUTC.Year,
                              o.ModifiedDateUTC.Month,
                              o.ModifiedDateUTC.Day,
                              o.ModifiedDateUTC.Hour,
                              o.ModifiedDateUTC.Minute,
                              o.ModifiedDateUTC.Second,
                              o.ModifiedDateUTC.Millisecond, new TimeSpan(0L)) >= systemctiondateutc;
        }

        public static Expression<Func<ProductItemsIncludes, bool>> IsCodeExists(int code)
        {
            return o => o.Code == code;
        }

        public static Expression<Func<ProductItemsIncludes,bool>> IsCodeListExists(List<int> codelist)
        {
            // Becomes a SQL IN over the given codes. An empty list matches no rows.
            return o => codelist.Contains(o.Code);
        }

        //Check the Catalogue barcode Exists.
        public static Expression<Func<ProductItemsIncludes, bool>> IsCatalogueBarcodeExists(string cataloguebarcode)
        {
            // For example, with a stored value of " A1 " and an argument of "A1", both sides trim
            // to "A1" and the row matches.
            return i => i.CatalogueBarcode.Trim() == cataloguebarcode.Trim();
        }

        public static Expression<Func<ProductItemsIncludes, bool>> IsItemBarcoderExists(string itembarcode)
        {
            return l => l.ProductItemBarCode.Trim() == itembarcode.Trim();
        }

        public static Expression<Func<ProductItemsIncludes, bool>> IsCatalogueBarcodeAndItemBarcodeExists(string cataloguebarcode,string itembarcode)
        {
            // Both conditions must hold, so a row that matches only one of the barcodes is not
            // returned.
            return o => o.CatalogueBarcode.Trim() == cataloguebarcode && o.ProductItemBarCode.Trim() == itembarcode.Trim();
        }
    }
}
