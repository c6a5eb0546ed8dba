using System;
using System.Xml.Serialization;

namespace ValsaVex.External.Epay.Entity
{
    /// <summary>
    /// The XmlEnum strings are what gets serialised. Renaming members keeps the wire format, but
    /// changing the strings does not.
    /// </summary>
    [Serializable]
    public enum TransactionMode
    {
        /// <summary>
        /// Authorise transaction and indicate funds have been committed to the settlement for immediate capture.
        /// </summary>
        [XmlEnum("DIRECT")]
        Direct,
        /// <summary>
        /// Authorise transaction with no intention to capture funds.
        /// </summary>
        [XmlEnum("CHECK")]
        Check,
        /// <summary>
        /// Authorise transaction with intention to capture funds at a later date.
        /// </summary>
        [XmlEnum("RESERVE")]
        Reserve,
        /// <summary>
        /// Capture funds from reserved authorisation.
        /// </summary>
        [XmlEnum("CAPTURE")]
        Capture,
        [XmlEnum("REPRINT")]
        Reprint,
        /// <summary>
        /// Automatically select the correct authorisation mode.
        /// </summary>
        [XmlEnum("AUTOMATIC")]
        Automatic,
        /// <summary>
        /// Allows the mode to be determined by the type of transaction.<br />
        /// SALE | REDEEM => DIRECT<br />
        /// CANCEL | REFUND => CHECK
        /// </summary>
        [XmlEnum("MANUAL")]
        Manual
    }

    /// <summary>
    /// Serialised by XmlEnum text, so the member order does not affect the XML.
    /// </summary>
    [Serializable]
    public enum ReceiptType
    {
        /// <summary>
        /// No card holder or merchant receipt text will be returned.
        /// </summary>
        [XmlEnum("NOTEXT")]
        NoText,
        /// <summary>
        /// Return standard card holder receipt text.
        /// </summary>
        [XmlEnum("FULLTEXT")]
        FullText,
        /// <summary>
        /// Return a customised card holder receipt as dictated by the &lt;Template&gt; section of the request.
        /// </summary>
        [XmlEnum("TEMPLATE")]
        Template,
        /// <summary>
        /// Return only the transaction result description as card holder text.
        /// </summary>
        [XmlEnum("DESCRIPTION")]
        Description
    }

    /// <summary>
    /// The Manual transaction mode derives its mode from these values, so a new type needs a
    /// matching mapping.
    /// </summary>
    [Serializable]
    public enum TransactionType
    {
        /// <summary>
        /// Transaction used to purchase value or goods.
        /// </summary>
        [XmlEnum("SALE")]
        Sale,
        /// <summary>
        /// Transaction used to purchase value or goods.
        /// </summary>
        [XmlEnum("REDEEM")]
        Redeem,
        /// <summary>
        /// Transaction used to return value or goods.
        /// </summary>
        [XmlEnum("REFUND")]
        Refund,
        /// <summary>
        /// Cancels a replicated transaction.
        /// </summary>
        [XmlEnum("CANCEL")]
        Cancel,
        /// <summary>
        /// Internal use only.
        /// </summary>
        [XmlEnum("STATUS")]
        Status
    }

    /// <summary>
    /// Serialised as "HOST" or "CLIENT".
    /// </summary>
    [Serializable]
    public enum TransReferenceType
    {
        [XmlEnum("HOST")]
        Host,
        [XmlEnum("CLIENT")]
        Client
    }
}
