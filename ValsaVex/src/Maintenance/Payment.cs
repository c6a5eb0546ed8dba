/*
 * Serializable payment type whose Parse turns a PayTypes row into Payment or one of its three
 * preset subtypes, choosing by flags, then copies the code, name and group.
 */
using System;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Maintenance
{
	[Serializable]
	public class Payment
	{
		/// <summary>
		/// Gets or sets the system ID of this entity
		/// </summary>
		public int Id { get; set; }

		public string Name { get; set; }

		public string GroupName { get; set; }

		public virtual bool IsCash { get; set; }

		public virtual bool IsCreditNote { get; set; }

		public virtual bool IsZeroValue { get; set; }

		public virtual bool IsOnAccount { get; set; }

		public static Payment Parse(PayTypes data)
		{
			data.ThrowIfNull<ArgumentNullException>( "data" );

			Payment result = null;

			// Flags are checked in a fixed order, so a row with both CreditCardGroup and
			// CreditNote set becomes a CashPayment.
			if ( data.CreditCardGroup )
			{
				result = new CashPayment();
			}
			else if ( data.CreditNote )
			{
				result = new CreditNotePayment();
			}
			else if ( data.OnAccount )
			{
				result = new OnAccountPayment();
			}
			else
			{
				// The plain-type branch runs only when all three earlier flags are false, so
				// ZeroValue is the one flag here that can be true.
				result = new Payment
				{
					IsCash = data.CreditCardGroup,
					IsCreditNote = data.CreditNote,
					IsOnAccount = data.OnAccount,
					IsZeroValue = data.ZeroValue
				};
			}

			// Every branch reaches these lines, so all result types get their identity fields
			// here.
			result.Id = data.Code;
			result.Name = data.PayType;
			result.GroupName = data.PaymentGroup;

			return result;
		}
	}
}
