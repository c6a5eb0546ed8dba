/*
 * Serializes the lookup that GetTransaction posts, as a ProcessResponse element that carries the
 * user id, the key and the result value in Response.
 */
using System.Xml.Serialization;

namespace ValsaVex.PaymentMaintenance.PxPay
{
    [XmlRoot("ProcessResponse")]
    public class TrxDetailRequest
    {
        [XmlElement("PxPayUserId")]
        public string UserId { get; set; }
        
        [XmlElement("PxPayKey")]
        public string Key { get; set; }

        [XmlElement("Response")]
        public string Result { get; set; }
    }
}
