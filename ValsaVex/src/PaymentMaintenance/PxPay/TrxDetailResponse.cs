/*
 * Receives the XML reply to GetTransaction: a Response element whose valid attribute fills
 * IsValid, which PxPayClient checks before returning the object.
 */
using System;
using System.Xml.Serialization;

namespace ValsaVex.PaymentMaintenance.PxPay
{
    [XmlRoot("Response")]
    [Serializable]
    public class TrxDetailResponse
    {
        [XmlElement("AmountSettlement")]
        public decimal Amount { get; set; }

        [XmlElement]
        public string CardName { get; set; }

        [XmlElement]
        public string CardNumber { get; set; }

        [XmlElement]
        public string CardHolderName { get; set; }

        /// <summary>
        /// Currency is read from CurrencyInput, the element UriRequest writes its currency to,
        /// while CurrencySettlement is kept separate; Amount is read from AmountSettlement.
        /// </summary>
        [XmlElement("CurrencyInput")]
        public string Currency { get; set; }

        [XmlElement]
        public string CurrencySettlement { get; set; }

        [XmlElement("TxnData1")]
        public string Data1 { get; set; }

        [XmlElement("TxnData2")]
        public string Data2 { get; set; }

        [XmlElement("TxnData3")]
        public string Data3 { get; set; }

        [XmlAttribute("valid")]
        public bool IsValid { get; set; }

        [XmlElement("Success")]
        public bool IsSuccessful { get; set; }

        /// <summary>
        /// MerchantReference and TxnId use the same element names as Notes and ReferenceId in
        /// UriRequest, so values sent with GetUri can be matched here.
        /// </summary>
        [XmlElement("MerchantReference")]
        public string Notes { get; set; }

        [XmlElement("TxnId")]
        public string ReferenceId { get; set; }

        /// <summary>
        /// XmlSerializer reads the TxnType text through the TransactionType enum mapping; text
        /// outside that mapping makes deserialization fail.
        /// </summary>
        [XmlElement("TxnType")]
        public TransactionType Type { get; set; }
    }
}
