/*
 * Builds LINQ expression trees over PayTypes. They filter by code, name, the CreditCardGroup flag
 * or modification time, and project rows to a name or a Payment. The name filters differ: NameIs
 * trims and lowers both sides, while NamesAre compares exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    public class PayTypesPredicate
    {
        public static Expression<Func<PayTypes, bool>> IdsAre(IEnumerable<int> ids)
        {
            return d => ids.Contains(d.Code);
        }
        public static Expression<Func<PayTypes, bool>> NameIs(string name)
        {
            // A null or empty name is left as is, so the query compares against that unchanged
            // value.
            if (!string.IsNullOrEmpty(name))
            {
                name = name.Trim().ToLower();
            }
            return d => d.PayType.Trim().ToLower() == name;
        }
        /// <summary>
        /// Keeps rows whose CreditCardGroup equals the flag exactly; nothing else about the row is
        /// checked.
        /// </summary>
        public static Expression<Func<PayTypes, bool>> CashExists(bool iscash)
        {
            return p => p.CreditCardGroup == iscash;
        } 
        public static Expression<Func<PayTypes, bool>> NamesAre(IEnumerable<string> names)
        {
            return d => names.Contains((d.PayType));
        } 
        internal static Expression<Func<PayTypes, bool>> isModifiedDateIsGreate(DateTime modifiedDate)
        {
            return o => (o.Lastupdate >= modifiedDate);
        }
        /// <summary>
        /// The stored value is rebuilt with a zero offset, keeping its clock fields down to
        /// milliseconds. A stored 10:00 +02:00 is therefore compared as 10:00 UTC against the
        /// argument.
        /// </summary>
        internal static Expression<Func<PayTypes, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            return i => (new DateTimeOffset(i.ModifiedDateUTC.Year, i.ModifiedDateUTC.Month, i.ModifiedDateUTC.Day, i.ModifiedDateUTC.Hour, i.ModifiedDateUTC.Minute, i.ModifiedDateUTC.Second, i.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= systemctiondateutc);
        }

        internal static Expression<Func<PayTypes, bool>> IsIDExists(int paymentTypeCode)
        {
            return k => k.Code == paymentTypeCode;
        }
        /// <summary>
        /// The complement of IsIDExists: every row except the one with this code.
        /// </summary>
        internal static Expression<Func<PayTypes, bool>> IsIdNotExists(int paytypeid)
        {
            return l => l.Code != paytypeid;
        }
    }

    public class PayTypesSelector
    {
        public static Expression<Func<PayTypes, string>> GetName()
        {
            return d => d.PayType;
        }
        public static Expression<Func<PayTypes, Payment>> GetPayment()
        {
            // Each Payment is built by Payment.Parse from the whole row, not from selected
            // columns.
            return d => Payment.Parse(d);
        } 
    }
}
