/*
 * Filters account references by whether IsFreightRef equals the given flag.
 */
using System;

namespace ValsaVex.Maintenance.Data {
	public static class RefAccountRefPredicate {
        public static System.Linq.Expressions.Expression<Func<RefAccountRef, bool>> IsFreightReference(bool isFreightReference)
        {
            return d => (d.IsFreightRef == isFreightReference);
        }
	}
}
