/*
 * Applies a sequence of filter expressions to a query one after another, so a row must satisfy
 * every predicate. An empty sequence returns the query unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ValsaVex.Linq
{
    public static class Queryable
    {
        public static IQueryable<TEntity> Where<TEntity>(this IQueryable<TEntity> query, IEnumerable<Expression<System.Func<TEntity, bool>>> predicates)
            where TEntity : class
        {
            query.ThrowIfNull<ArgumentNullException>("query");
            predicates.ThrowIfNull<ArgumentNullException>("predicates");

            foreach (var p in predicates)
            {
                // The call is fully qualified because this class is also named Queryable, so an
                // unqualified call would resolve to this class. Each call only composes the
                // expression, and execution stays deferred.
                query = System.Linq.Queryable.Where(query, p);
            }

            return query;
        }
    }
}
