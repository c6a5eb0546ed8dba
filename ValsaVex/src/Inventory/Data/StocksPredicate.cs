/*
 * Builds filter expressions over Stocks rows by SalesRep, IMEI, serial number, supplier, product
 * or phone name. Most string arguments are trimmed in C# before the tree is built, while the
 * column side is trimmed per row inside it.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace ValsaVex.Inventory.Data
{
    //constraints that applies to Stocks "Predicate<T>" 
    //instead of expression directly using the LINQ DataContext
    public class StocksPredicate
    {
        public static Expression<Func<Stocks, bool>> BranchNameIs(string name)
        {
            if (name != null)
                name = name.Trim().ToLower();

            // Compares against the SalesRep column, trimmed and lowered on both sides. A null name
            // stays null.
            return (s => s.SalesRep.Trim().ToLower() == name);
        }

        public static Expression<Func<Stocks,bool>> ImeiIs(string imei)
        {
            if (imei != null)
                imei = imei.Trim().ToLower();

            return (s => s.Imei.Trim().ToLower() == imei);
        }

        public static Expression<Func<Stocks, bool>> IsPhone()
        {
            return (s => s.PhType != null && s.PhType.Trim() != "");
        }

        public static Expression<Func<Stocks, bool>> PhoneSerialNoIs(string number)
        {
            if (!string.IsNullOrEmpty(number))
                number = number.Trim();

            // Repeats the IsPhone test, then matches Imei exactly after trimming, without the case
            // folding that ImeiIs applies.
            return (s => s.PhType != null && s.PhType.Trim() != "" && s.Imei.Trim() == number);
        }

        public static Expression<Func<Stocks, bool>> SupplierNameIs(string suppliername)
        {
            return (g => g.SupplierId.Trim() == suppliername.Trim());
        }

        public static Expression<Func<Stocks, bool>> ProductNameIs(string name)
        {
            if (!string.IsNullOrEmpty(name))
                name = name.Trim();

            return (p => p.AccType.Trim() == name);
        }

        public static Expression<Func<Stocks, bool>> SerialNoIs(string number)
        {
            if (!string.IsNullOrEmpty(number))
                number = number.Trim();

            // Matches when either Imei or SerialNo equals the trimmed number, so a hit in either
            // column is enough.
            return (k => k.Imei.Trim() == number || k.SerialNo.Trim() == number);
        }
        

        public static Expression<Func<Stocks, bool>> PhoneNameContainIs(string phonename)
        {
            if (!string.IsNullOrEmpty(phonename))
                phonename = phonename.Trim();

            // Substring match on PhType, with case as given, unlike the exact checks above.
            return (f => f.PhType.Contains(phonename));
        }
    }
}
