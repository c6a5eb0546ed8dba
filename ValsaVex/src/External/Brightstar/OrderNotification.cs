/*
 * Body of the envelope: the supplier's details and one OrderHeaders entry per repeated OrderHeader
 * element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaVex.External.Brightstar
{
	[XmlRoot]
	public class OrderNotification
	{
		[XmlElement]
		public Supplier Supplier
		{
			get;
			set;
		}
		[XmlElement(ElementName="OrderHeader")]
		public List<OrderHeader> OrderHeaders
		{
			get;
			set;
		}
	}
}
