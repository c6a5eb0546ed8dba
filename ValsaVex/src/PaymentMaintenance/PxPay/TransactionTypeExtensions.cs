/*
 * Parses text into a TransactionType by comparing lowercased enum names, so "PURCHASE" gives
 * Purchase. Unknown text throws CpException, and null throws at ToLower.
 */
using System;

namespace ValsaVex.PaymentMaintenance.PxPay
{
    public static class TransactionTypeExtensions
    {
        public static TransactionType ToTransactionType(this string value)
        {
            value = value.ToLower();

            foreach (TransactionType format in Enum.GetValues(typeof(TransactionType)))
            {
                if (format.ToString().ToLower() == value)
                {
                    return format;
                }
            }

            throw new CpException("Unknown transaction type");
        }
    }
}
