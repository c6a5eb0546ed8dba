/*
 * Converts objects to and from XML text with XmlSerializer. Deserialize can read through a reader
 * that reports every node as having no namespace, and Serialize writes UTF-8 text without
 * namespace declarations.
 */
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using ValsaVex.Publicmodels.PublicModelInformation;
namespace ValsaVex.Tool
{
    public class NamespaceIgnorantXmlTextReader : XmlTextReader
    {
        public NamespaceIgnorantXmlTextReader(System.IO.TextReader reader) : base(reader) { }
        /// <summary>
        /// Reporting an empty namespace for every node lets XML in any namespace bind to types
        /// declared without one.
        /// </summary>
        public override string NamespaceURI
        {
            get { return ""; }
        }
    }

    public class XmlSerializerHelper : XmlSerializer
    {

        private bool omitXmlDeclaration;
        public bool OmitXmlDeclaration
        {
            get { return omitXmlDeclaration; }
            set { omitXmlDeclaration = value; }
        }
        public static T Deserialize<T>(string text, bool ignoreNamespace = false)
        {
            var sr = new StringReader(text);
            XmlTextReader reader = null;
            if (ignoreNamespace)
            {
                reader = new NamespaceIgnorantXmlTextReader(sr);
            }
            else
            {
                reader = new XmlTextReader(sr);
            }
            // With no resolver, external DTDs and entities named in the text are not fetched.
            reader.XmlResolver = null;

            var serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(reader);


        }
        public static string Serialize(object obj)
        {


            MemoryStream Stream = new MemoryStream();
            StreamWriter mStreamWriter = new StreamWriter(Stream, Encoding.UTF8);

            XmlSerializer ser = new XmlSerializer(obj.GetType());
            XmlSerializerNamespaces mXsn = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer adding its
            // default xsi and xsd declarations.
            mXsn.Add("", "");

            ser.Serialize(mStreamWriter, obj, mXsn);
            Stream.Position = 0;
            // After the rewind the StreamReader reads from the start and drops the UTF-8 byte
            // order mark that the writer put first.
            string mStreamString = new StreamReader(Stream, System.Text.Encoding.UTF8).ReadToEnd();
            Stream.Close();
            return mStreamString;
        }

    }
}
