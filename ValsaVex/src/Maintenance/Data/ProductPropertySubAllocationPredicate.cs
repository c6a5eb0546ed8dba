/*
 * Builds LINQ filters over ProductPropertySubAllocation rows by code, category name, sub-value and
 * parent barcode. Each text filter ignores case; the sub-value and barcode filters also trim both
 * sides.
 */
using System;

namespace ValsaVex.Maintenance.Data
{
    public class ProductPropertySubAllocationPredicate
    {
        public static System.Linq.Expressions.Expression<Func<ProductPropertySubAllocation, bool>> IsIdexist(int id)
        {
            return o => (o.SubAllocationCode == id);
        }
        public static System.Linq.Expressions.Expression<Func<ProductPropertySubAllocation, bool>> IsCategoryNameExist(string categoryname)
        {
            // The column is lowered but not trimmed while the argument is trimmed, so "Red " in
            // the table does not match "red".
            return l => (l.CategoryName.ToLower() == categoryname.ToLower().Trim());
        }
        public static System.Linq.Expressions.Expression<Func<ProductPropertySubAllocation, bool>> IsSubCategoryNameExist(string subcategoryname)
        {
            return k => (k.SubvalueAllocated.ToLower().Trim() == subcategoryname.Trim().ToLower());
        }
        public static System.Linq.Expressions.Expression<Func<ProductPropertySubAllocation, bool>> IsParentBarcodeExist(string barcode)
        {
            return m => (m.ParentBarCode.Trim().ToLower() == barcode.Trim().ToLower());
        }

    }
}
