/*
 * One product line of an order or dispatch record: UPC and product codes, description, quantity
 * and unit, costs, back-order quantity and device serial numbers. The explicit element names map
 * the capitalised ID and UPC spellings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaVex.External.Brightstar
{
	[XmlRoot]
	public class OrderLine
	{
		[XmlElement(ElementName = "OrderDetailsID")]
		public int OrderDetailsId
		{
			get;
			set;
		}
		[XmlElement(ElementName = "UPC")]
		public string Upc
		{
			get;
			set;
		}
		[XmlElement]
		public string Description
		{
			get;
			set;
		}
		[XmlElement]
		public string SupplierProductCode
		{
			get;
			set;
		}
		[XmlElement]
		public int Qty
		{
			get;
			set;
		}
		[XmlElement]
		public string Unit
		{
			get;
			set;
		}
		[XmlElement]
		public decimal UnitCost
		{
			get;
			set;
		}
		[XmlElement]
		public decimal TotalCost
		{
			get;
			set;
		}
		[XmlElement]
		public string ProductCode
		{
			get;
			set;
		}
		[XmlElement]
		public decimal CostOfGoodsSold
		{
			get;
			set;
		}
		[XmlElement]
		public int QtyOnBackOrder
		{
			get;
			set;
		}
		/// <summary>
		/// Each repeated DeviceID element becomes one entry, so a line can carry several serial
		/// numbers.
		/// </summary>
		[XmlElement(ElementName = "DeviceID")]
		public List<DeviceId> DeviceIds
		{
			get;
			set;
		}
	}
}
