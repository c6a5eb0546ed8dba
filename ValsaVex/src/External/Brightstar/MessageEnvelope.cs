/*
 * Root of the deserialized XML: a MessageEnvelope element that holds one OrderNotification.
 */
using System.Xml.Serialization;

namespace ValsaVex.External.Brightstar
{
	[XmlRoot(ElementName="MessageEnvelope")]
	public class MessageEnvelope
	{
		[XmlElement]
		public OrderNotification OrderNotification
		{
			get;
			set;
		}
	}
}
