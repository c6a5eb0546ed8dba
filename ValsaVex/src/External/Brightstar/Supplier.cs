/*
 * Supplier identity and contact details from a notification, each read from a same-named element.
 * PostCode is a string here, unlike the int post code on DeliverTo.
 */
using System.Xml.Serialization;

namespace ValsaVex.External.Brightstar
{
	[XmlRoot]
	public class Supplier
	{
		[XmlElement]
		public string Code
		{
			get;
			set;
		}
		[XmlElement]
		public string Name
		{
			get;
			set;
		}
		[XmlElement]
		public string City
		{
			get;
			set;
		}
		[XmlElement]
		public string State
		{
			get;
			set;
		}
		[XmlElement]
		public string PostCode
		{
			get;
			set;
		}
		[XmlElement]
		public string Phone
		{
			get;
			set;
		}
		[XmlElement]
		public string Fax
		{
			get;
			set;
		}
	}
}
