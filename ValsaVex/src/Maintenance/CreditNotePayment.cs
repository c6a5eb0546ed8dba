/*
 * Payment subtype that the constructor presets as a zero-value credit note, neither cash nor on
 * account; the four overridden getters only return the stored base values.
 */
namespace ValsaVex.Maintenance
{
	public class CreditNotePayment : Payment
	{
		public CreditNotePayment()
		{
			base.IsCash = false;
			base.IsCreditNote = true;
			base.IsZeroValue = true;
			base.IsOnAccount = false;
		}

		public override bool IsCash
		{
			get { return base.IsCash; }
		}

		public override bool IsCreditNote
		{
			get { return base.IsCreditNote; }
		}

		public override bool IsZeroValue
		{
			get { return base.IsZeroValue; }
		}

		public override bool IsOnAccount
		{
			get { return base.IsOnAccount; }
		}
	}
}
