using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;

using ValsaVex.Tool;



namespace ValsaVex.Web
{
	/// <summary>
	/// Class that implements the extension methods for web requests, provides methods
	/// to send and retrieve XML data by HTTP
	/// </summary>
	public static class WebRequestExtensionMethods
	{
		/// <summary>
		/// Extension method that sends the TargetRequest class to the target URL as XML
		/// </summary>
		/// <param name="instance">THe instance object of the web request</param>
		/// <param name="request">The request data as a TargetRequest</param>
		/// <param name="serializer">A <c>XmlSerializerHelper</c> that knows how to handle the data</param>
		public static void SendAsXml(this WebRequest instance, Object request, XmlSerializerHelper serializer = null)
		{
			// The request is serialized with the static XmlSerializerHelper method, whatever
			// serializer is passed in.
			string requestAsString = XmlSerializerHelper.Serialize(request);

			// The request Method must allow a body, such as POST, before GetRequestStream is
			// called; a GET request throws ProtocolViolationException. Encoding.UTF8 writes a byte
			// order mark before the XML.
			using (StreamWriter writer = new StreamWriter(instance.GetRequestStream(), Encoding.UTF8))
			{
				writer.Write(requestAsString);
				writer.Flush();
				writer.Close();
			}
		}

		/// <summary>
		/// Extension method to get the web response from a web request
		/// </summary>
		/// <typeparam name="TResponse">The type of the response</typeparam>
		/// <param name="instance">The web request instance</param>
		/// <param name="serializer">An <c>XmlSerializerHelper</c> that knows how to handle the response data</param>
		/// <returns>The data as an object  of type <c>TResponse</c> </returns>
		public static TResponse GetResponse<TResponse>(this WebRequest instance, XmlSerializerHelper serializer = null) where TResponse : class
		{
			String responseAsString = String.Empty;
			// A request that is not HTTP fails this cast with InvalidCastException, and a status
			// outside the success range throws WebException.
			HttpWebResponse response = (HttpWebResponse)instance.GetResponse();

			// The body is read as UTF-8, matching the encoding the request is sent in.
			using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
			{
				responseAsString = reader.ReadToEnd();
				// The response is closed inside the using block, so the connection is released
				// before deserializing.
				response.Close();
				reader.Close();
			}

			// The whole body is buffered as one string before deserializing.
			return XmlSerializerHelper.Deserialize<TResponse>(responseAsString, false);
		}
	}
}
