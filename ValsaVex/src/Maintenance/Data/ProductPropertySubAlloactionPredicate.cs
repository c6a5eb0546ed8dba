/*
 * Builds LINQ filters over ProductPropertySubAlloaction rows by sub-allocation code, category
 * name, sub-value and parent barcode. Each text filter ignores case, but the filters trim
 * differently.
 */
using System;

namespace ValsaVex.Maintenance.Data
{
    public class ProductPropertySubAlloactionPredicate
    {
        public static System.Linq.Expressions.Expression<Func<ProductPropertySubAlloaction, bool>> IsIdexist(int id)
        {
            return o => (o.SubAllocationCode == id);
        }
        public static System.Linq.Expressions.Expression<Func<ProductPropertySubAlloaction, bool>> IsCategoryNameExist(string categoryname)
        {
            // Only the argument is trimmed here; a stored "Red " does not match "red".
            return l => (l.CategoryName.ToLower() == categoryname.ToLower().Trim());
        }
        public static System.Linq.Expressions.Expression<Func<ProductPropertySubAlloaction, bool>> IsSubCategoryNameExist(string subcategoryname)
        {
            return k => (k.SubvalueAllocated.ToLower().Trim() == subcategoryname.Trim().ToLower());
        }
        public static System.Linq.Expressions.Expression<Func<ProductPropertySubAlloaction, bool>> IsParentBarcodeExist(string barcode)
        {
            return m => (m.ParentBarcCode.Trim().ToLower() == barcode.Trim().ToLower());
        }
    }
}
