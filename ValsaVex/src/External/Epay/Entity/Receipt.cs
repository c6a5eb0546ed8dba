using System;
using System.Xml.Serialization;

namespace ValsaVex.External.Epay.Entity
{
    /// <summary>
    /// Receipt text of a transaction: in a request it asks for the text (type and line width), in a
    /// response it carries the customer's and the merchant's lines. SaleDetailsCode and
    /// EpayLogoPath are filled locally when receipts are read back for printing.
    /// </summary>
    [Serializable]
    public class Receipt
    {
        public Receipt()
        {
            Type = ReceiptType.FullText;
            CharactersPerLine = 40;
        }

        [XmlAttribute("TYPE")]
        public ReceiptType Type { get; set; }

        [XmlAttribute("CHARACTERSPERLINE")]
        public int CharactersPerLine { get; set; }

        [XmlArray("CUSTOMER")]
        [XmlArrayItem("LINE")]
        public string[] CustomerLines { get; set; }

        [XmlArray("MERCHANT")]
        [XmlArrayItem("LINE")]
        public string[] MerchantLines { get; set; }

        [XmlIgnore]
        public int SaleDetailsCode { get; set; }

        [XmlIgnore]
        public string EpayLogoPath { get; set; }
    }
}
