/*
 * Builds reusable delegates over PhoneCarrier: one reads its payment type, another tests whether
 * that payment type counts as set.
 */
using System;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance
{
	public class PhoneCarrierFunc
	{
		public static Func<PhoneCarrier, Payment> GetPaymentType()
		{
			return d => d.PaymentType;
		}

		public static Func<PhoneCarrier, bool> PaymentTypeIsSet(bool toggle = true)
		{
			if ( toggle )
			{
				// A payment type counts as set when it is non-null and has either a positive Id or
				// a non-blank Name.
				return d => d.PaymentType != null && (d.PaymentType.Id > 0 || !string.IsNullOrWhiteSpace( d.PaymentType.Name ));
			}

			return d => d.PaymentType == null || (d.PaymentType.Id == 0 && string.IsNullOrWhiteSpace( d.PaymentType.Name ));
		}
	}
}
