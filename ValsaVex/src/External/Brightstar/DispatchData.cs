/*
 * Dispatch record for an order header with shipper, consignment note, bill-to and ship-to codes,
 * plus the lines it covers. Each repeated OrderLine element becomes one OrderLines item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaVex.External.Brightstar
{
	[XmlRoot]
	public class DispatchData
	{
		[XmlElement(ElementName = "ShipperID")]
		public string ShipperId { get; set; }

		[XmlElement]
		public string ConsignmentNoteNumber { get; set; }

		[XmlElement]
		public string BillToCode { get; set; }

		[XmlElement]
		public string ShipToCode { get; set; }

		[XmlElement(ElementName = "OrderLine")]
		public List<OrderLine> OrderLines { get; set; }
	}
}
