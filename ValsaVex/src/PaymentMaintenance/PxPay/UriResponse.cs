/*
 * Receives the reply to GenerateRequest: a Request element whose valid attribute and URI text
 * GetUri reads.
 */
using System.Xml.Serialization;

namespace ValsaVex.PaymentMaintenance.PxPay
{

    [XmlRoot("Request")]
    public class UriResponse
    {
        [XmlAttribute("valid")]
        public bool IsValid { get; set; }

        [XmlElement("URI")]
        public string Uri { get; set; }
    }
}
