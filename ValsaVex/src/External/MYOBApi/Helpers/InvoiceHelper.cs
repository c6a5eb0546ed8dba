/*
 * Looks up sales invoices, credit notes and customer payments in the current MYOB company file.
 * Each method builds an OData $filter string, sends it through the SDK's GetRange and returns the
 * first match, or null when nothing matches. A fresh service is made on every call from
 * ServiceHelper's shared configuration and key service. The query runs against ServiceHelper's
 * current file and credentials, so one of ServiceHelper's Load methods must have set them first.
 * Text values pass through EscapeFilterValue before being quoted, so O'Brien is sent as O''Brien.
 */
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts.Version2.Sale;
using MYOB.AccountRight.SDK.Services.Sale;
using System;
using System.Linq;

namespace ValsaVex.External.MYOBApi.Helpers
{
    public struct InvoiceValidations
    {
        public string InvoiceNumber { get; set; }
        public string ErrorMessages { get; set; }
        public bool IsSuccess { get; set; }
    }

    /// <summary>
    /// Contains static functions for retrieving invoices for MYOB file
    /// </summary>
    public static class InvoiceHelper
    {    

        public static ServiceInvoice GetInvoiceByID(Guid invoiceID)
        {
            ServiceInvoice invoice=null;
            var invoiceService = new ServiceInvoiceService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
           

            // The Guid is written in its default hyphenated form inside a guid'...' literal, so it
            // needs no quote escaping.
            string filter = string.Format("$filter =UID eq guid'{0}'", invoiceID);
            invoice = invoiceService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList().FirstOrDefault();

            return invoice;
        }

        public static bool HasAllocatedPayments(string invoiceNo)
        {
            var paymentService = new CustomerPaymentService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            string filter = string.Format("$filter = Invoices/any(x: x/Number eq '{0}')", ServiceHelper.EscapeFilterValue(invoiceNo));
            // True when at least one payment lists this invoice number among its Invoices and has
            // a non-empty UID.
            return paymentService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList().Where(p=> p.UID != Guid.Empty).Any();
        }

        public static ServiceInvoice GetCreditNoteByNumber(string invoiceNo)
        {
            ServiceInvoice creditNote = new ServiceInvoice();
            var invoiceService = new ServiceInvoiceService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            // Credit notes are invoices whose Status equals the text of SaleStatus.Credit, with
            // the number matched as well.
            string filter = string.Format("$filter = Number eq '{0}' and Status eq '{1}' ", ServiceHelper.EscapeFilterValue(invoiceNo), SaleStatus.Credit.ToString());
            creditNote = invoiceService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList().FirstOrDefault();

            return creditNote;
        }

        public static ServiceInvoice GetInvoiceByNumberAndComment(string invoiceNo, string comment)
        {
            ServiceInvoice invoice = new ServiceInvoice();
            var invoiceService = new ServiceInvoiceService(ServiceHelper.APIConfiguration, oauthKeyService: ServiceHelper.KeyService);
            string filter = "";
            // Comment becomes a second exact-match condition only when the IsNullOrEmpty extension
            // says it has text.
            if (comment.IsNullOrEmpty())
            {
                filter = string.Format("$filter = Number eq '{0}'", ServiceHelper.EscapeFilterValue(invoiceNo));
            }
            else
            {
                filter = string.Format("$filter = Number eq '{0}' and Comment eq '{1}'", ServiceHelper.EscapeFilterValue(invoiceNo), ServiceHelper.EscapeFilterValue(comment));

            }
            invoice = invoiceService.GetRange(ServiceHelper.CurrentCompanyFile, filter, ServiceHelper.CurrentCompanyFileCredentials, orderBy: null).Items.ToList().FirstOrDefault();

            return invoice;
        }
    }
}
