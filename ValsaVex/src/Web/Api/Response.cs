/*
 * Wraps a call result for XML as a RESPONSE element with RETURN and ERROR children; XmlInclude
 * lets Return carry a File array.
 */
using System;
using System.Xml.Serialization;


namespace ValsaVex.Web.Api
{
	[Serializable]
	[XmlRoot("RESPONSE")]
	[XmlInclude(typeof(File[]))]
	public class Response
	{
		private Object returnValue;
		private String errorMessage;

		[XmlElement("RETURN")]
		public Object Return
		{
			get { return this.returnValue; }
			set { this.returnValue = value; }
		}

		[XmlElement("ERROR")]
		public String Error
		{
			get { return this.errorMessage; }
			set { this.errorMessage = value; }
		}
	}
}
