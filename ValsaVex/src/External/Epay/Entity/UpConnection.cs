/*
 * Exchanges request and reply messages with one fixed URI. Open checks the URI's scheme and marks
 * the connection usable, and Dispose marks it closed again. Send serializes a Request to XML,
 * posts it, reads the whole reply and deserializes it as a Response. No connection is held between
 * calls; each Send makes its own HTTP request.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ValsaVex.External.Epay.Entity
{
    /// <summary>
    /// Sends UP messages to the host at the configured URL as XML over HTTP POST and reads the
    /// answer. The wait is the "Epay.Timeout" app setting in milliseconds (default 60000); when it
    /// passes, the WebException with status Timeout reaches the caller, which cancels the top-up.
    /// </summary>
    public class UpConnection : IDisposable
    {
        const string TimeoutSettingName = "Epay.Timeout";
        readonly Uri uri;
        /// <summary>
        /// Set only by Open and cleared by Dispose; Send refuses to run while it is false.
        /// </summary>
        bool open;

        public UpConnection(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");
            this.uri = uri;
        }

        public int Timeout
        {
            get
            {
                // "15000" gives 15000, while "0", "-5", "abc" or a missing key all give 60000.
                int timeout;
                if (!int.TryParse(ConfigurationManager.AppSettings[TimeoutSettingName], out timeout) || timeout <= 0)
                    timeout = 60000;
                return timeout;
            }
        }

        public void Open()
        {
            // Only the scheme is checked here; nothing is connected or sent.
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                throw new EpayException("epay url must be http or https: " + uri);
            open = true;
        }

        public Response Send(Request request)
        {
            if (request == null)
                throw new ArgumentNullException("request");
            if (!open)
                throw new InvalidOperationException("Open the connection before sending");
            // Writes the time into the caller's own request when it is empty, so the filled value
            // is still there after the call.
            if (string.IsNullOrEmpty(request.LocalDateTime))
                request.LocalDateTime = DateTime.Now.ToString(UpMessage.DefaultDateTimeFormat);

            // ContentLength uses the UTF-8 byte count rather than the string length, because a
            // non-ASCII character takes more than one byte.
            byte[] body = Encoding.UTF8.GetBytes(Serialize(request));
            var web = (HttpWebRequest)WebRequest.Create(uri);
            web.Method = "POST";
            web.ContentType = "text/xml; charset=utf-8";
            // Timeout bounds getting the request stream and the response; ReadWriteTimeout bounds
            // each read and write on those streams.
            web.Timeout = Timeout;
            web.ReadWriteTimeout = Timeout;
            web.ContentLength = body.Length;
            // The request stream is closed before GetResponse so the upload is complete.
            using (var stream = web.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            // A non-success HTTP status makes GetResponse throw a WebException instead of
            // returning.
            using (var answer = (HttpWebResponse)web.GetResponse())
            using (var reader = new StreamReader(answer.GetResponseStream(), Encoding.UTF8))
            {
                return Deserialize(reader.ReadToEnd());
            }
        }

        public static string Serialize(Request request)
        {
            var serializer = new XmlSerializer(typeof(Request));
            var ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer adding xsi and
            // xsd declarations to the root element.
            ns.Add(string.Empty, string.Empty);
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = new UTF8Encoding(false) };
            using (var text = new StringWriter())
            {
                // The writer is disposed before the text is read so all output has been flushed
                // into it.
                using (var writer = XmlWriter.Create(text, settings))
                {
                    serializer.Serialize(writer, request, ns);
                }
                return text.ToString();
            }
        }

        public static Response Deserialize(string xml)
        {
            var serializer = new XmlSerializer(typeof(Response));
            using (var reader = new StringReader(xml))
            {
                // XML that doesn't fit Response makes the serializer throw
                // InvalidOperationException.
                return (Response)serializer.Deserialize(reader);
            }
        }

        public void Dispose()
        {
            open = false;
        }
    }
}
