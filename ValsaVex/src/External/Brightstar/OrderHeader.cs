/*
 * One order in a notification: order type, customer and warehouse order numbers, bill-to code,
 * delivery address, order lines and dispatch records. Repeated OrderLine elements map straight
 * into OrderLines, with no wrapping element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaVex.External.Brightstar
{
	[XmlRoot]
	public class OrderHeader
	{
		[XmlElement]
		public string OrderType
		{
			get;
			set;
		}
		[XmlElement]
		public int CustomerOrderNumber
		{
			get;
			set;
		}
		[XmlElement]
		public int WarehouseOrderNumber
		{
			get;
			set;
		}
		/// <summary>
		/// The date and time stay as raw text, so no date format is checked when reading.
		/// </summary>
		[XmlElement(ElementName="OrderDateTime")]
		public string OrderDateTimeText
		{
			get;
			set;
		}
		[XmlElement]
		public string BillToCode
		{
			get;
			set;
		}
		[XmlElement]
		public DeliverTo DeliverTo
		{
			get;
			set;
		}
		[XmlElement(ElementName="OrderLine")]
		public List<OrderLine> OrderLines
		{
			get;
			set;
		}
		[XmlElement]
		public List<DispatchData> DispatchData
		{
			get;
			set;
		}
	}
}
