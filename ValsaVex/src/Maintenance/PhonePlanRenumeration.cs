/*
 * Serializable holder for a phone plan's earnings. It has four fixed parts: two bonuses, a
 * commission and a rebate. Each part records the expected amount, the amount received, a nullable
 * received date and an extract status, and any further items go in Others.
 */
using System;
using System.Collections.Generic;

namespace ValsaVex.Maintenance
{
	[Serializable]
	public class PhonePlanRenumeration
	{
		/// <summary>
		/// Others starts as an empty list so items can be added without a null check, although the
		/// public setter can still replace it with null.
		/// </summary>
		public PhonePlanRenumeration()
		{
			Others = new List<OtherRenumeration>();
		}

		public decimal Bonus1 { get; set; }

		public decimal ReceivedBonus1 { get; set; }

		public DateTime? ReceivedBonus1Date { get; set; }

		public ExtractStatus ReceivedBonus1ExtractStatus { get; set; }

		public decimal Bonus2 { get; set; }

		public decimal ReceivedBonus2 { get; set; }

		public DateTime? ReceivedBonus2Date { get; set; }

		public ExtractStatus ReceivedBonus2ExtractStatus { get; set; }

		public decimal Commission { get; set; }

		public decimal ReceivedCommission { get; set; }

		public DateTime? ReceivedCommissionDate { get; set; }

		public ExtractStatus ReceivedCommissionExtractStatus { get; set; }

		public decimal Rebate { get; set; }

		public decimal ReceivedRebate { get; set; }

		public DateTime? ReceivedRebateDate { get; set; }

		public ExtractStatus ReceivedRebateExtractStatus { get; set; }

		public IList<OtherRenumeration> Others { get; set; }
	}
}
