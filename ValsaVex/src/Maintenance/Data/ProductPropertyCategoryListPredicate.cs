namespace ValsaVex.Maintenance.Data
{
    using System;
    using System.Linq.Expressions;

    public class ProductPropertyCategoryListPredicate
    {
        //Predicate for Check Property is Exists.
        public static Expression<Func<ProductPropertyCategoryList, bool>> IsIDExists(int code)
        {
            return o => o.Code == code;
        }

        //Predicate for Check PropertyParentCode is Exists.
        public static Expression<Func<ProductPropertyCategoryList, bool>> IsParentCode(int parentcode)
        {
            return l => l.PropertyParentCode == parentcode;
        }


        //Predicate for Check Property Name is Exists.
        public static Expression<Func<ProductPropertyCategoryList, bool>> IsPropertyNameExists(string categoryname)
        {
            // The comparison runs through LOWER() in SQL, so "Red" and "red" match. Surrounding
            // spaces still count.
            return l => l.PropertyName.ToLower() == categoryname.ToLower();
        }

        //Predicate for Check Category Name is Exists.
        public static Expression<Func<ProductPropertyCategoryList, bool>> IsCategoryNameExists(string categoryname)
        {
            return k => k.CategoryName.ToLower() == categoryname.ToLower();
        }

        //Check the Last Modified Date..
        public static Expression<Func<ProductPropertyCategoryList, bool>> isLastModifiedDateGreate(DateTime? modifieddatetime)
        {
            // This keeps rows modified at or after the argument. A null argument matches no rows.
            return l => l.ModifiedDate >= modifieddatetime;
        }

        //Check the Modified Date in UTC
        public static Expression<Func<ProductPropertyCategoryList, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            // The stored value is rebuilt with a zero offset, so its clock time is read as UTC and
            // cut to whole milliseconds. For example, 10:00:00.1239 +02:00 becomes 10:00:00.123
            // +00:00, which is two hours later as an instant.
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
