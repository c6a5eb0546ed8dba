/*
 * Adds a query extension that selects one member chosen by name at runtime.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace ValsaVex.Tool.Helper
{
    public static class LINQHelpers
    {
        /// <summary>
        /// To get the dynamic selection of columns ............
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="V"></typeparam>
        /// <param name="source"></param>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        public static IQueryable<V> SelectByName<T, V>(this IQueryable<T> source, string FieldName)
        {
            ParameterExpression pe = Expression.Parameter(typeof(T), "x");
            // Builds x => x.FieldName as an expression tree that the query provider can translate.
            // An unknown name throws ArgumentException, and so does a member whose type cannot be
            // returned as V without conversion.
            Expression<Func<T, V>> selector = Expression.Lambda<Func<T, V>>(Expression.PropertyOrField(pe, FieldName), pe);
            return source.Select(selector);
        }
    }
}
