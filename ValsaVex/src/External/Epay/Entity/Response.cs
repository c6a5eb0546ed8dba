using System;
using System.Xml.Serialization;

namespace ValsaVex.External.Epay.Entity
{
    /// <summary>
    /// The UP host's answer: result code (0 = done), its text, the host's transaction id, the receipt
    /// lines and, for PIN products, the voucher serial and PIN.
    /// </summary>
    [XmlRoot("RESPONSE")]
    public class Response : UpMessage
    {
        [XmlElement("RESULT")]
        public int ResultCode { get; set; }

        [XmlElement("RESULTTEXT")]
        public string ResultText { get; set; }

        [XmlElement("TERMINALID")]
        public string TerminalId
        {
            get { return terminalId; }
            set { terminalId = value; }
        }

        [XmlElement("HOSTTXID")]
        public string HostTransactionId { get; set; }

        /// <summary>Amount in cents.</summary>
        [XmlElement("AMOUNT")]
        public int Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        [XmlElement("CURRENCY")]
        public string Currency
        {
            get { return currency; }
            set { currency = value; }
        }

        [XmlElement("RECEIPT")]
        public Receipt Receipt
        {
            get { return receipt; }
            set { receipt = value; }
        }

        [XmlElement("PINCREDENTIALS")]
        public PinCredentials PinCredentials { get; set; }
    }

    /// <summary>The voucher a PIN product delivers.</summary>
    [Serializable]
    public class PinCredentials
    {
        [XmlElement("SERIAL")]
        public string Serial { get; set; }

        [XmlElement("PIN")]
        public string Pin { get; set; }

        [XmlElement("VALIDTO")]
        public string ValidTo { get; set; }
    }
}
