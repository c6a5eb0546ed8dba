/*
 * Holds one device serial number, read from the SerialNumber element of a DeviceID entry under an
 * order line.
 */
using System.Xml.Serialization;

namespace ValsaVex.External.Brightstar
{
	[XmlRoot]
	public class DeviceId
	{
		[XmlElement]
		public string SerialNumber
		{
			get;
			set;
		}
	}
}
