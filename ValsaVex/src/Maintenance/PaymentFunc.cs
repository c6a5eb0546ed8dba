/*
 * Supplies a reusable Payment-to-Id selector, used by LoadPayment to collect ids.
 */
using System;

namespace ValsaVex.Maintenance
{
    public class PaymentFunc
    {
        public static Func<Payment, int> GetId()
        {
            return d => d.Id;
        }
    }
}
