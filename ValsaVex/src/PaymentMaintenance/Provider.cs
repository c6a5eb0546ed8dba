/*
 * Base for gateway providers that copies a PaymentProviders row into plain properties at
 * construction, so later edits to the row are not seen.
 */
using System.Collections.Generic;
using ValsaVex.PaymentMaintenance.Data;

namespace ValsaVex.PaymentMaintenance
{
    public abstract class Provider
    {
        public Provider(PaymentProviders data)
        {
            ExtensionMethods.ThrowIfNull<System.ArgumentNullException>(data, new object[] {"data"});
            Name = data.Name;
            Currency = data.Currency;
            IsCompany = data.IsCompany;
            // Subclasses read the credentials by the fixed keys "Key1" and "Key2"; the Key2 value
            // may be null.
            Keys = new Dictionary<string, string> {{"Key1", data.Key1}, {"Key2", data.Key2}};
        }

        public string Name { get; set; }
        public Dictionary<string, string> Keys { get; set; }

        public string Currency { get; set; }

        public bool IsCompany { get; set; }
    }
}
