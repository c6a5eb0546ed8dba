using System;

namespace ValsaVex.Maintenance
{
	/// <summary>
	/// One extra payout beyond the fixed ones, with the amount received, when, and its extract
	/// status.
	/// </summary>
	[Serializable]
	public class OtherRenumeration
	{
		/// <summary>
		/// Gets or sets the system ID of this entity
		/// </summary>
		public int Id { get; set; }

		public string Name { get; set; }

		public decimal Amount { get; set; }

		public decimal ReceivedAmount { get; set; }

		public DateTime? ReceivedDate { get; set; }

		public ExtractStatus ReceivedExtractStatus { get; set; }
	}
}
