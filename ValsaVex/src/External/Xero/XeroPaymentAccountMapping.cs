/*
 * Turns a payment-group mapping row into one code/name pair under the ValsaVex account name,
 * giving null for a null or non-payment row, the opposite test to XeroAccountMapping.Parse.
 */
using System.Collections.Generic;
using ValsaVex.External.Xero.Data;
using ValsaVex.Accounts;

namespace ValsaVex.External.Xero
{
    public class XeroPaymentAccountMapping : AccountRefMapping
    {
        public static XeroPaymentAccountMapping Parse(XeroAccountMappings data)
        {
            if (data == null)
                return null;

            if (data.IsPaymentGroup == false)
                return null;

            return new XeroPaymentAccountMapping()
            {
                Name = data.ValsaVexAccount,
                MapElement = new KeyValuePair<string, string>(data.XeroAccountCode, data.XeroAccountName)
            };
        }
    }
}
