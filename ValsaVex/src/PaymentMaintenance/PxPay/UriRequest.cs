/*
 * Serializes the GenerateRequest that GetUri posts to get a payment page address. The amount is
 * held as a decimal and written through the AmountString wrapper. The ShouldSerialize methods drop
 * optional fields that are null or empty.
 */
using System.Globalization;
using System.Xml.Serialization;

namespace ValsaVex.PaymentMaintenance.PxPay
{
    [XmlRoot("GenerateRequest")]
    public class UriRequest
    {
        [XmlElement("PxPayUserId")]
        public string UserId { get; set; }

        [XmlElement("PxPayKey")]
        public string Key { get; set; }
        
        [XmlElement("TxnType")]
        public TransactionType Type { get; set; }

        [XmlElement("MerchantReference")]
        public string Notes { get; set; }

        [XmlElement("CurrencyInput")]
        public string Currency { get; set; }
        
        /// <summary>
        /// Hidden from XmlSerializer so that the amount is written only through AmountString.
        /// </summary>
        [XmlIgnore]
        public decimal Amount { get; set; }

        /// <summary>
        /// Always written with two decimals in the invariant culture. For example, 12.5 becomes
        /// "12.50" and 3.456 becomes "3.46".
        /// </summary>
        [XmlElement("AmountInput")]
        public string AmountString
        {
            // Custom format rounding on a decimal goes half away from zero, so 2.345 becomes
            // "2.35".
            get { return string.Format(CultureInfo.InvariantCulture, "{0:0.00}", Amount); }
            // Lets XmlSerializer read the element back; the invariant culture means "12.50" parses
            // as 12.50 whatever the machine culture is.
            set { Amount = decimal.Parse(value, CultureInfo.InvariantCulture); }
        }

        [XmlElement("TxnId")]
        public string ReferenceId { get; set; }

        /// <summary>
        /// XmlSerializer finds ShouldSerialize methods by name, and returning false omits TxnId
        /// entirely. An empty ReferenceId, which is the GetUri default, therefore sends no element
        /// rather than an empty one.
        /// </summary>
        public bool ShouldSerializeReferenceId()
        {
            return !string.IsNullOrEmpty(ReferenceId);
        }

        [XmlElement("UrlFail")]
        public string UrlFail { get; set; }

        [XmlElement("UrlSuccess")]
        public string UrlSuccess { get; set; }

        [XmlElement("TxnData1")]
        public string Data1 { get; set; }

        public bool ShouldSerializeData1()
        {
            return !string.IsNullOrEmpty(Data1);
        }

        [XmlElement("TxnData2")]
        public string Data2 { get; set; }

        public bool ShouldSerializeData2()
        {
            return !string.IsNullOrEmpty(Data2);
        }

        [XmlElement("TxnData3")]
        public string Data3 { get; set; }

        public bool ShouldSerializeData3()
        {
            return !string.IsNullOrEmpty(Data3);
        }
    }
}
