/*
 * Delivery destination of an order, filled by XmlSerializer from same-named child elements and
 * held by an order header's DeliverTo element.
 */
using System.Xml.Serialization;

namespace ValsaVex.External.Brightstar
{
	[XmlRoot]
	public class DeliverTo
	{
		[XmlElement]
		public string ShipToCode
		{
			get;
			set;
		}
		[XmlElement]
		public string ShipToName
		{
			get;
			set;
		}
		[XmlElement]
		public string DeliveryAddress1
		{
			get;
			set;
		}
		[XmlElement]
		public string DeliveryAddress2
		{
			get;
			set;
		}
		[XmlElement]
		public string DeliveryCity
		{
			get;
			set;
		}
		[XmlElement]
		public string DeliveryState
		{
			get;
			set;
		}
		/// <summary>
		/// Typed as int, so a non-numeric post code element fails deserialization and any leading
		/// zeros are not kept.
		/// </summary>
		[XmlElement]
		public int DeliveryPostCode
		{
			get;
			set;
		}
		[XmlElement]
		public string DeliveryPhone
		{
			get;
			set;
		}
		[XmlElement]
		public string DeliveryFax
		{
			get;
			set;
		}
	}
}
