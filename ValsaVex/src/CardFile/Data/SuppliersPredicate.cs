/*
 * Builds expression-tree filters over Suppliers for use in query Where calls, each capturing its
 * argument in the lambda. The name and type filters trim and lowercase the argument first and
 * compare it with the lowercased column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ValsaVex.CardFile.Data
{
    public class SuppliersPredicate
    {
        public static Expression<Func<Suppliers, bool>> IdIs(int id) 
        {
            return d => d.Code == id;
        }

        public static Expression<Func<Suppliers, bool>> IdsAre(IEnumerable<int> ids)
        {
            // Matches rows whose Code is in ids; an empty sequence matches no row.
            return d => ids.Contains(d.Code);
        }

        public static Expression<Func<Suppliers, bool>> NamesAre(IEnumerable<string> names)
        {
            // Unlike NameIs, this compares names exactly, without trimming or case folding.
            return d => names.Contains(d.Name);
        }

        public static Expression<Func<Suppliers, bool>> NameIs(string name)
        {
            if (name != null) name = name.Trim().ToLower();
            return d => d.Name.ToLower().Equals(name);
        }

        public static Expression<Func<Suppliers, bool>> isNotEquals(int code)
        {
            return u => u.Code != code;
        }

        public static Expression<Func<Suppliers, bool>> NameStartsWith(string name)
        {
            if (name != null) name = name.Trim().ToLower();
            return d => d.Name.ToLower().StartsWith(name);
        }

        public static Expression<Func<Suppliers, bool>> TypeIs(string type)
        {
            if (type != null) type = type.Trim().ToLower();
            return d => d.SupplierType.ToLower().Equals(type);
        }

        public static Expression<Func<Suppliers, bool>> isCreatedDateGreaterUTC(DateTimeOffset sysntemactiondateutc)
        {
            // Rebuilds ModifiedDateUTC from its clock fields at offset zero, dropping fractions of
            // a second: a stored 10:00:05.9 becomes 10:00:05 and fails against 10:00:05.5.
            return o => new DateTimeOffset(o.ModifiedDateUTC.Year, o.ModifiedDateUTC.Month, o.ModifiedDateUTC.Day, o.ModifiedDateUTC.Hour, o.ModifiedDateUTC.Minute, o.ModifiedDateUTC.Second, TimeSpan.Zero) >= sysntemactiondateutc;
        }
    }
}
