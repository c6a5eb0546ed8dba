/*
 * Payment subtype that the constructor presets as a zero-value on-account payment, neither cash
 * nor a credit note; the overridden getters only return the stored base values.
 */
namespace ValsaVex.Maintenance
{
	public class OnAccountPayment : Payment
	{
		public OnAccountPayment()
		{
			base.IsCash = false;
			base.IsCreditNote = false;
			base.IsZeroValue = true;
			base.IsOnAccount = true;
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
