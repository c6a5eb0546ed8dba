/*
 * Finds a purchase bill in the current MYOB company file, using ServiceHelper's shared service
 * settings, file and credentials. The bill is found either by its own number or its supplier's
 * invoice number, with the comment as a fallback. Each method picks one filter from the length of
 * the number. If the number is too long and there is no comment, it returns null without querying.
 * Otherwise it returns the first match from GetRange, or null.
 */
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2.Purchase;
using MYOB.AccountRight.SDK.Services.Purchase;
using System.Linq;

namespace ValsaVex.External.MYOBApi.Helpers
{
    public struct PurchaseInvoiceValidations
    {
        public string InvoiceNumber { get; set; }
        public string ErrorMessages { get; set; }
        public bool IsSuccess { get; set; }
    }

    /// <summary>
    /// Contains static functions for retrieving Purchase Invoice (or Bill) for MYOB file
    /// </summary>
    public static class PurchaseInvoiceHelper
    {
        public static ServiceBill GetPurchaseInvoiceByNumberAndComment(string invoiceNo, string comment)
        {
            ServiceBill bill = new ServiceBill();
            var billService = new ServiceBillService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            string filter = string.Empty;
            // Numbers up to 8 characters are matched directly. "INV-12345" has 9, so it falls
            // through to the Comment filter. A null invoiceNo throws here because its Length is
            // read.
            if (invoiceNo.Length <= 8)
            {
                filter = string.Format("$filter = Number eq '{0}'", ServiceHelper.EscapeFilterValue(invoiceNo));
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                filter = string.Format("$filter = Comment eq '{0}'", ServiceHelper.EscapeFilterValue(comment));
            }
            else
            {
                return null;
            }
            bill = billService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList().FirstOrDefault();
            return bill;
        }

        public static ServiceBill GetPurchaseInvoiceBySupplierInvoiceNumberAndComment(string supplierInvoiceNo, string comment)
        {
            ServiceBill bill = new ServiceBill();
            var billService = new ServiceBillService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            string filter = string.Empty;
            // The limit here is 20 characters. A 21-character supplier number with a comment is
            // looked up by Comment alone, and without a comment it returns null.
            if (supplierInvoiceNo.Length <= 20)
            {
                filter = string.Format("$filter = SupplierInvoiceNumber eq '{0}'", ServiceHelper.EscapeFilterValue(supplierInvoiceNo));
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                filter = string.Format("$filter = Comment eq '{0}'", ServiceHelper.EscapeFilterValue(comment));
            }
            else
            {
                return null;
            }
            bill = billService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList().FirstOrDefault();
            return bill;
        }
    }
}
