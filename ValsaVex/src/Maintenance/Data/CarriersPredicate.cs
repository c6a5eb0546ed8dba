/*
 * Supplies reusable LINQ expression trees for querying Carriers rows. One set filters rows by
 * carrier name or by whether a payment type is set. Another projects each row into a PhoneCarrier.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValsaVex.Maintenance.Data
{
    public class CarriersPredicate
    {
        public static System.Linq.Expressions.Expression<Func<Carriers, bool>> NamesAre(IEnumerable<string> names)
        {
            if (!names.IsNullOrEmpty())
            {
                // The normalized list is captured by the lambda below, so the query compares
                // against these values and not the caller's originals; ToList fixes them once.
                names = names.Select(d => d.TrimAndLower()).ToList();
            }
            // The column side is trimmed and lowered too, so " Foo" in the table matches a
            // requested "foo ".
            return d => names.Contains(d.Name.Trim().ToLower());
        }
        public static System.Linq.Expressions.Expression<Func<Carriers, bool>> PaymentIsSet(
            bool toggle = true)
        {
            // The two branches are exact complements. true keeps PayTypeId 3; false keeps null, 0
            // and negative ids.
            if (toggle)
            {
                return d => d.PayTypeId != null && d.PayTypeId.Value > 0;
            }
            else
            {
                return d => d.PayTypeId == null || d.PayTypeId.Value <= 0;
            }
        }       
    }
    public class CarriersSelector
    {
        public static System.Linq.Expressions.Expression<Func<Carriers, PhoneCarrier>> CreatePhoneCarrier()
        {
            // PaymentType is null only when PayTypeId is null; a stored 0 still produces a Payment
            // with Id 0.
            return d => new PhoneCarrier
            {
                Id = d.Code,
                Name = d.Name,
                AccountName = d.CarrierAccountName,
                AccountReference = d.AccountRef,
                PaymentType = d.PayTypeId != null ? new Payment{Id = d.PayTypeId.Value} : null
            };
        }
    }
}
