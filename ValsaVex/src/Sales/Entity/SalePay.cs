using System;

namespace ValsaVex.Sales.Entity
{
    /// <summary>
    /// Payment against an invoice. Instances built by ParseSalePayList have PayAmt rounded to cents
    /// and CreditCardLastDigits never null. SeqNo is a byte, so sequence numbers range from 0 to
    /// 255. TillId, IsPayExtracted, DatePaid, ReconciledDate, Createddate and LastUpdated may be
    /// null. Tender, Fee and PayAmt are separate values; this class does not derive one from
    /// another.
    /// </summary>
    public class SalePay
    {
        /// <summary>
        /// Id for the SalePay
        /// </summary>
        public Int32 Id { get; set; }

        /// <summary>
        /// SeqNo for the SalePay
        /// </summary>
        public Byte SeqNo { get; set; }

        /// <summary>
        /// Invoice for the SalePay
        /// </summary>
        public Int32 Invoice { get; set; }

        /// <summary>
        /// DatePaid for the SalePay
        /// </summary>
        public DateTime? DatePaid { get; set; }

        /// <summary>
        /// SaleLocation for the SalePay
        /// </summary>
        public String SaleLocation { get; set; }

        /// <summary>
        /// PayAmt for the SalePay
        /// </summary>
        public Decimal PayAmt { get; set; }

        /// <summary>
        /// PayType for the SalePay
        /// </summary>
        public String PayType { get; set; }

        /// <summary>
        /// TillId for the SalePay
        /// </summary>
        public Int16? TillId { get; set; }

        /// <summary>
        /// IsPayExtracted for the SalePay
        /// </summary>
        public Int32? IsPayExtracted { get; set; }

        /// <summary>
        /// SaleAdjInvoice for the SalePay
        /// </summary>
        public String SaleAdjInvoice { get; set; }

        /// <summary>
        /// Tender for the SalePay
        /// </summary>
        public Decimal Tender { get; set; }

        /// <summary>
        /// Referenace for the SalePay
        /// </summary>
        public String Referenace { get; set; }

        /// <summary>
        /// Months for the SalePay
        /// </summary>
        public Int16 Months { get; set; }

        /// <summary>
        /// Fee for the SalePay
        /// </summary>
        public Decimal Fee { get; set; }

        /// <summary>
        /// Reconcileddate for the SalePay
        /// </summary>
        public DateTime? ReconciledDate { get; set; }

        /// <summary>
        /// DPSTextReferenace for the SalePay
        /// </summary>
        public String DPSTextReferenace { get; set; }

        /// <summary>
        /// CreditPayment for the SalePay
        /// </summary>
        public Boolean CreditPayment { get; set; }

        /// <summary>
        /// ReconcileMasterRecord for the SalePay
        /// </summary>
        public Int32 ReconcileMasterRecord { get; set; }

        /// <summary>
        /// PaymentProviderId for the SalePay
        /// </summary>
        public Int32 PaymentProviderId { get; set; }

        /// <summary>
        /// PaymentGatewayTaxReferenace for the SalePay
        /// </summary>
        public String PaymentGatewayTaxReferenace { get; set; }

        /// <summary>
        /// Created date of the payment
        /// </summary>
        public Nullable<DateTime> Createddate { get; set; }

        /// <summary>
        /// Last Updated Time in POS
        /// </summary>
        public Nullable<DateTime> LastUpdated { get; set; }

        /// <summary>
        /// To get Credit Card Last 4 Digits
        /// </summary>
        public string CreditCardLastDigits { get; set; }

        
        /// <summary>
        /// To get the Receipt text
        /// </summary>
        public string PaymentReceiptText { get; set; }

        /// <summary>
        /// Copied unchanged from the stored payment by ParseSalePayList. This class defines no
        /// values for it.
        /// </summary>
        public int PaymentStatus { get; set; }
    }
}
