/*
 * Converts data-layer SalePay rows into Sales.Entity SalePay objects. Each field is copied one to
 * one, with two exceptions. The payment amount is rounded to two decimal places through a string
 * round trip, and blank card digits become an empty string. An input with no rows returns null
 * instead of an empty list, so every caller has to handle null.
 */
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Sales.Entity;

namespace ValsaVex.Sales.Helpers
{
    public static class SalepayHelper
    {
        /// <summary>
        /// This is an extension method on IList&lt;Data.SalePay&gt; and is visible only inside its
        /// assembly. A null list makes Select throw ArgumentNullException.
        /// </summary>
        internal static List<SalePay> ParseSalePayList(this IList<Data.SalePay> salepaylist)
        {
            var salepayentityList = new List<SalePay>();
            // AddRange runs the Select once and keeps the input order. PayAmt is formatted with
            // "#.00" and parsed back, which rounds it to two places. For example, 12.3456 becomes
            // "12.35" and then 12.35, and 0 becomes ".00" and then 0. Both steps use the current
            // culture, so they agree on the decimal separator. CreditCardLastDigits that is null,
            // empty or whitespace is stored as string.Empty. All other fields, including nulls,
            // are copied as they are.
            salepayentityList.AddRange(salepaylist.Select(cpayite =>
                                                          new SalePay
                                                              {
                                                                  Createddate = cpayite.Createddate, 
                                                                  CreditPayment = cpayite.CreditPayment, 
                                                                  DatePaid = cpayite.DatePaid, 
                                                                  DPSTextReferenace = cpayite.DPSTextReferenace, 
                                                                  Fee = cpayite.Fee, 
                                                                  Id = cpayite.Id, 
                                                                  Invoice = cpayite.Invoice, 
                                                                  IsPayExtracted = cpayite.IsPayExtracted, 
                                                                  LastUpdated = cpayite.LastUpdated, 
                                                                  Months = cpayite.Months, 
                                                                  PayAmt = decimal.Parse(cpayite.PayAmt.ToString("#.00")), 
                                                                  PaymentGatewayTaxReferenace = cpayite.PaymentGatewayTaxReferenace, 
                                                                  PaymentProviderId = cpayite.PaymentProviderId, 
                                                                  PayType = cpayite.PayType, 
                                                                  ReconciledDate = cpayite.ReconciledDate, 
                                                                  ReconcileMasterRecord = cpayite.ReconcileMasterRecord, 
                                                                  Referenace = cpayite.Referenace, 
                                                                  SaleAdjInvoice = cpayite.SaleAdjInvoice, 
                                                                  SaleLocation = cpayite.SaleLocation, 
                                                                  SeqNo = cpayite.SeqNo, 
                                                                  Tender = cpayite.Tender, 
                                                                  TillId = cpayite.TillId, 
                                                                  CreditCardLastDigits = !string.IsNullOrWhiteSpace(cpayite.CreditCardLastDigits)?cpayite.CreditCardLastDigits:string.Empty, 
                                                                  PaymentReceiptText = cpayite.PaymentReceiptText, 
                                                                  PaymentStatus = cpayite.PaymentStatus
                                                              }));
            // When the input has no rows this returns null rather than an empty list, so callers
            // must test for null before iterating.
            if (salepayentityList != null && salepayentityList.Count > 0) return salepayentityList;
            return null;
        }
    }
}
