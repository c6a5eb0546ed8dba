/*
 * Carries the result of checking one payment. As a struct, its default has null strings,
 * DateTime.MinValue, a zero amount and IsSuccess false.
 */
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts.Version2.Sale;
using MYOB.AccountRight.SDK.Services.GeneralLedger;
using MYOB.AccountRight.SDK.Services.Sale;
using System;

namespace ValsaVex.External.MYOBApi.Helpers
{
    public struct PaymentValidations
    {
        public string PaymentID { get; set; }
        public string InvoiceNumber { get; set; }
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public string ErrorMessages { get; set; }
        public bool IsSuccess { get; set; }
    }
}
