using System.Xml.Linq;

namespace ValsaVex.External.GiftCard.Entity
{
    /// <summary>
    /// One request to the gift card service. ToString gives the body that is posted: an XML
    /// &lt;GiftCardRequest&gt; with one element per field that is set.
    /// </summary>
    public class GiftCardRequest
    {
        /// <summary>A RequestType name: Load, CancelLoad, CheckBalance, Undo, Refund or CancelRefund.</summary>
        public string RequestType { get; set; }

        public string viiUserName { get; set; }

        public string viiPassword { get; set; }

        /// <summary>This request's own transaction id.</summary>
        public string viiTranId { get; set; }

        /// <summary>For an Undo: the transaction id of the request being undone.</summary>
        public string oldTransactionId { get; set; }

        public string StoreId { get; set; }

        public string AIIC { get; set; }

        public string CATI { get; set; }

        public string CAIC { get; set; }

        public string CardNumber { get; set; }

        public string PIN { get; set; }

        public string Amount { get; set; }

        public string ExternalReference { get; set; }

        public override string ToString()
        {
            var root = new XElement("GiftCardRequest");
            Add(root, "RequestType", RequestType);
            Add(root, "viiUserName", viiUserName);
            Add(root, "viiPassword", viiPassword);
            Add(root, "viiTranId", viiTranId);
            Add(root, "oldTransactionId", oldTransactionId);
            Add(root, "StoreId", StoreId);
            Add(root, "AIIC", AIIC);
            Add(root, "CATI", CATI);
            Add(root, "CAIC", CAIC);
            Add(root, "CardNumber", CardNumber);
            Add(root, "PIN", PIN);
            Add(root, "Amount", Amount);
            Add(root, "ExternalReference", ExternalReference);
            return root.ToString(SaveOptions.DisableFormatting);
        }

        private static void Add(XElement root, string name, string value)
        {
            if (value != null)
            {
                root.Add(new XElement(name, value));
            }
        }
    }
}
