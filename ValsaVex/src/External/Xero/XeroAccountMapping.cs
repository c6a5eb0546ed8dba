/*
 * Turns one stored Xero mapping row into a mapping object holding sale, asset and cost code/name
 * pairs under the ValsaVex account name; payment-group rows are rejected.
 */
using System.Collections.Generic;
using ValsaVex.External.Xero.Data;
using ValsaVex.Accounts;

namespace ValsaVex.External.Xero
{
    /// <summary>
    /// Holds the sale, asset and cost account references for one ValsaVex account. Each pair is the
    /// code, then the name.
    /// </summary>
    public class XeroAccountMapping : AccountRefMapping
    {
        /// <summary>
        /// Sale has no storage of its own: it reads and writes the base MapElement, so code that
        /// only knows the base mapping sees the sale pair.
        /// </summary>
        public KeyValuePair<string, string> Sale { get { return base.MapElement; } set { base.MapElement = value; } }

        public KeyValuePair<string, string> Asset { get; set; }

        public KeyValuePair<string, string> Cost { get; set; }

        public static XeroAccountMapping Parse(XeroAccountMappings data)
        {
            if (data == null)
                return null;

            // Payment-group rows give null here, the reverse of XeroPaymentAccountMapping.Parse,
            // so a row never parses as both kinds.
            if(data.IsPaymentGroup)
                return null;

            return new XeroAccountMapping()
            {
                Name = data.ValsaVexAccount,
                Sale = new KeyValuePair<string,string>(data.XeroAccountCode, data.XeroAccountName),
                Asset = new KeyValuePair<string, string>(data.AssetAccountCode, data.AssetAccountName),
                Cost = new KeyValuePair<string, string>(data.CostAccountCode, data.CostAccountName)
            };
        }
    }
}
