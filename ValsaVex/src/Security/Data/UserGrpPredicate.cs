/*
 * Builds a filter for UserGrp rows that matches GroupDescription against a name, ignoring case by
 * lower-casing both sides.
 */
namespace ValsaVex.Security.Data {
    using System;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    public class UserGrpPredicate {
        public static Expression<Func<UserGrp, bool>> IsGroupNameExists(string groupname)
        {
            return i => i.GroupDescription.ToLower() == groupname.ToLower();

        }
        
    }
}
