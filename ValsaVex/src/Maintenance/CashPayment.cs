/*
 * Payment subtype that the constructor presets as cash, not a credit note, not zero value and not
 * on account; the four overridden getters only return those stored base values.
 */
namespace ValsaVex.Maintenance
{
	public class CashPayment : Payment
	{
		public CashPayment()
		{
			base.IsCash = true;
			base.IsCreditNote = false;
			base.IsZeroValue = false;
			base.IsOnAccount = false;
		}

		/// <summary>
		/// Only the getter is overridden, so the setter inherited from Payment still works and can
		/// change the preset value after construction.
		/// </summary>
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
