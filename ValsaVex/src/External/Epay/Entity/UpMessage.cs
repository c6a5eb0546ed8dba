using System;
using System.Xml.Serialization;

namespace ValsaVex.External.Epay.Entity
{
    /// <summary>
    /// Abstract, so XmlSerializer only works with derived message types; TYPE and MODE become
    /// attributes and TXID a child element of the root.
    /// </summary>
    [XmlRoot]
    public abstract class UpMessage
    {
        protected TransactionType type;
        protected TransactionMode mode;
        protected string echo;			// Error code, 00 = ok
        protected string terminalId;    // EPOS Terminal ID
        protected long messageNo = 0;	// Transaction no, Used for UP to keep track of transactions. So if the transaction fails the next time it can retry with the same number. Will need up to 16-bytes to store.
        protected string transactionId;	// The UP transaction id (successful requests only)			
        protected string currency;	// Transaction currency e.g. GBP
        protected int amount;		// Transaction amount (cents)
        protected Receipt receipt;
        /// <summary>
        /// Constants are copied into calling assemblies at build time, so changing them needs those
        /// callers rebuilt. The format uses a 24-hour clock.
        /// </summary>
        public const string DefaultDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        public const string DefaultCurrencyName = "AUD";

        [XmlAttribute("TYPE")]
        public virtual TransactionType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
        [XmlAttribute("MODE")]
        public virtual TransactionMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }
        [XmlElement("TXID")]
        public virtual string TransactionId
        {
            get
            {
                return transactionId;
            }
            set
            {
                transactionId = value;
            }
        }
    }
}
