using System;
using ValsaVex.Inventory;
using ValsaVex.Maintenance.Data;
using ValsaVex.Sales;

namespace ValsaVex.Maintenance
{
	[Serializable]
	public class PhonePlan
	{
		/// <summary>
		///     Gets or sets the system ID of this entity
		/// </summary>
		public int Id { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// This is the amount per repeat. For example, Value 30 with Term 24 gives 720 over the
		/// plan.
		/// </summary>
		public decimal Value { get; set; }

		/// <summary>
		///     Gets the number of times the <see cref="Value" /> is to be repeated.
		/// </summary>
		public int Term { get; set; }

		public string Type { get; set; }

		public string CategoryName { get; set; }

		public string NetworkType { get; set; }

		public string CarrierName { get; set; }

		/// <summary>
		///     Gets or sets the carrier/operator of this phone plan.
		/// </summary>
		public PhoneCarrier Carrier { get; set; }

		public Phone Phone { get; set; }

		public PhonePlanRenumeration Renumeration { get; set; }

		public static PhonePlan Parse(PlanLists data)
		{
			data.ThrowIfNull<ArgumentNullException>("data");

			// The selector expression is compiled on every call, so parsing many rows repeats that
			// cost.
			return PlanListsSelector.GetPhonePlan().Compile()(data);
		}
	}
}
