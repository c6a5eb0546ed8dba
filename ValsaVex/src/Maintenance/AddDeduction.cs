/*
 * Serializable data holder for one named amount, with flags for invoice display and carrier
 * revenue, a read-only flag, a plan category and three independent boolean switches; it has no
 * behaviour.
 */
using System;

namespace ValsaVex.Maintenance
{
	[Serializable]
	public class AddDeduction
	{
		/// <summary>
		/// Gets or sets the system ID of this entity
		/// </summary>
		public int Id { get; set; }

		public string Name { get; set; }

		public double Amount { get; set; }

		public bool ShowOnInvoice { get; set; }

		public bool IsRevenueFromCarrier { get; set; }

		public bool ShowRevenueOnInvoice { get; set; }

		public bool IsReadOnly { get; set; }

		public PlanCategory PlanCategory { get; set; }

		public bool ShowInAddDed1 { get; set; }

		public bool ShowInAddDed2 { get; set; }

		public bool ShowInAddDed3 { get; set; }
	}
}
