using System;
using System.Xml.Serialization;

namespace ValsaVex.External.Epay.Entity
{
    /// <summary>
    /// A message sent to the UP host: sale, cancel or refund of a product, signed with the branch's
    /// gateway login. Serialised as &lt;REQUEST TYPE=".." MODE=".."&gt; by UpConnection.
    /// </summary>
    [XmlRoot("REQUEST")]
    public class Request : UpMessage
    {
        [XmlElement("AUTHORIZATION")]
        public Authorization Authorization { get; set; }

        [XmlElement("TERMINALID")]
        public string TerminalId
        {
            get { return terminalId; }
            set { terminalId = value; }
        }

        /// <summary>Local time of the terminal, in UpMessage.DefaultDateTimeFormat; set on sending when empty.</summary>
        [XmlElement("LOCALDATETIME")]
        public string LocalDateTime { get; set; }

        [XmlElement("SHOPID")]
        public string ShopId { get; set; }

        [XmlElement("CASHIER")]
        public string Cashier { get; set; }

        [XmlElement("PRODUCTID")]
        public string ProductId { get; set; }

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

        [XmlElement("CARD")]
        public Card Card { get; set; }

        /// <summary>Asks the host for receipt text; the host fills it in the response.</summary>
        [XmlElement("RECEIPT")]
        public Receipt Receipt
        {
            get { return receipt; }
            set { receipt = value; }
        }

        /// <summary>The earlier transaction a cancel or refund refers to.</summary>
        [XmlElement("TRANSREF")]
        public TransReference TransReference { get; set; }

        public bool ShouldSerializeAmount() { return amount != 0; }
    }

    /// <summary>The gateway login of a branch.</summary>
    [Serializable]
    public class Authorization
    {
        public Authorization()
        {
        }

        public Authorization(string username, string password)
        {
            Username = username;
            Password = password;
        }

        [XmlElement("USERNAME")]
        public string Username { get; set; }

        [XmlElement("PASSWORD")]
        public string Password { get; set; }
    }

    /// <summary>A card (PAN) the product is sold on, for card-based (long-life) products.</summary>
    [Serializable]
    public class Card
    {
        public Card()
        {
        }

        public Card(string pan)
        {
            Pan = pan;
        }

        [XmlElement("PAN")]
        public string Pan { get; set; }
    }

    /// <summary>Points a cancel or refund at an earlier transaction, by the host's id or by ours.</summary>
    [Serializable]
    public class TransReference
    {
        [XmlAttribute("TYPE")]
        public TransReferenceType Type { get; set; }

        [XmlElement("TXID")]
        public string TransactionId { get; set; }
    }
}
