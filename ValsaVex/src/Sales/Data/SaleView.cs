/*
 * Maps Reporting.Sale to a wide row type for reading sale records through LINQ to SQL, deriving
 * from DataManager. Under attribute mapping only properties carrying a Column attribute are
 * mapped. The rest are ordinary properties that are not loaded from the server and hold only what
 * code assigns to them. The DbType strings state the server type LINQ to SQL assumes for each
 * mapped column, and columns without a Name take the property name.
 */
using System;
using System.Data.Linq.Mapping;
using ValsaVex.Db;

namespace ValsaVex.Sales.Data
{
    [Table(Name = "Reporting.Sale")]
    public class SaleView : DataManager
    {
        /// <summary>
        /// Mapped and held as an int, not a bool, so callers compare it as a number.
        /// </summary>
        [Column(DbType = "int")]
        public int isRefund { get; set; }

        [Column(DbType = "int")]
        public int Qty { get; set; }

        /// <summary>
        /// UpdateCheck.Never keeps this column out of concurrency checks, and nvarchar(max) puts no
        /// length limit on the text.
        /// </summary>
        [Column(DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string SaleLocation { get; set; }

        /// <summary>
        /// IsSaleExtracted and CustomerID have no Column attribute, so they stay at their defaults
        /// on rows read through this mapping.
        /// </summary>
        public int? IsSaleExtracted { get; set; }

        public int CustomerID { get; set; }

        /// <summary>
        /// smalldatetime keeps only minutes and covers 1900 to 2079, so seconds would be dropped on
        /// any write through this mapping.
        /// </summary>
        [Column(DbType = "smalldatetime")]
        public DateTime? SaleDate { get; set; }

        [Column(DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string SalesRep { get; set; }

        /// <summary>
        /// PromoType through SIM are plain properties with no column mapping.
        /// </summary>
        public string PromoType { get; set; }
        public int Code { get; set; }
        public int Invoice { get; set; }
        public short BranchCode { get; set; }
        public string ConnectRef { get; set; }
        public string IMEI { get; set; }
        public string SIM { get; set; }

        /// <summary>
        /// PHONETYPE and PLANTYPE are mapped as unlimited-length text and kept out of update
        /// checks.
        /// </summary>
        [Column(DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string PHONETYPE { get; set; }

        [Column(DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string PLANTYPE { get; set; }

        /// <summary>
        /// The carrier, rebate and commission amounts and dates here are all unmapped.
        /// </summary>
        public string CARRIER { get; set; }
        public decimal REBATE { get; set; }
        public DateTime? REBATEDATE { get; set; }
        public decimal RebateRecAmt { get; set; }
        public decimal COMMISSION { get; set; }
        public DateTime? COMMDATE { get; set; }
        public decimal CommRecAmt { get; set; }

        /// <summary>
        /// A bare decimal DbType gives no precision or scale, which SQL Server reads as
        /// decimal(18,0) if the column is created from this mapping.
        /// </summary>
        [Column(DbType = "decimal")]
        public decimal REPCOMMAMT { get; set; }

        /// <summary>
        /// PAIDDATE is mapped, while RepPayAmt and MOB below it are not.
        /// </summary>
        [Column(DbType = "smalldatetime")]
        public DateTime? PAIDDATE { get; set; }

        public decimal RepPayAmt { get; set; }
        public string MOB { get; set; }

        /// <summary>
        /// The purchase date and the three money columns that follow are mapped, and money keeps
        /// four decimal places on the server.
        /// </summary>
        [Column(DbType = "smalldatetime")]
        public DateTime? PurchDate { get; set; }

        [Column(DbType = "money")]
        public decimal PurchPrice { get; set; }

        [Column(DbType = "money")]
        public decimal Discount { get; set; }
        [Column(DbType = "money")]
        public decimal SalePrice { get; set; }
        /// <summary>
        /// GST is not mapped, unlike the sale price above it.
        /// </summary>
        public decimal GST { get; set; }

        /// <summary>
        /// From here through the bonus and contract fields, only the smalldatetime columns carry
        /// mappings.
        /// </summary>
        [Column(DbType = "smalldatetime")]
        public DateTime? GSTlodge { get; set; }

        [Column(DbType = "smalldatetime")]
        public DateTime? ActiveDate { get; set; }

        /// <summary>
        /// The two bonus slots each repeat an amount, a date and a received amount, and only the
        /// date is mapped.
        /// </summary>
        public decimal Bonus1 { get; set; }
        [Column(DbType = "smalldatetime")]
        public DateTime? Bonus1ReceiveDate { get; set; }
        public decimal BonusRecAmt1 { get; set; }
        public decimal Bonus2 { get; set; }
        [Column(DbType = "smalldatetime")]
        public DateTime? Bonus2ReceiveDate { get; set; }
        public decimal BonusRecAmt2 { get; set; }
        /// <summary>
        /// ContractPeriod is a byte, so it can hold only 0 to 255.
        /// </summary>
        public byte ContractPeriod { get; set; }

        [Column(DbType = "smalldatetime")]
        public DateTime? ContractEnds { get; set; }

        [Column(DbType = "smalldatetime")]
        public DateTime? ServiceDisconnect { get; set; }

        /// <summary>
        /// The three numbered AddDed slots share one shape: description, amount, date, two flags
        /// and received amount. Only each slot's date is mapped.
        /// </summary>
        public string AddDedDesc1 { get; set; }
        public decimal AddDedAmt1 { get; set; }
        [Column(DbType = "smalldatetime")]
        public DateTime? AddDedDate1 { get; set; }
        public bool AddDedInv1 { get; set; }
        public bool AddDedRev1 { get; set; }
        public decimal AddDedRecAmt1 { get; set; }
        public string AddDedDesc2 { get; set; }
        public decimal AddDedAmt2 { get; set; }

        [Column(DbType = "smalldatetime")]
        public DateTime? AddDedDate2 { get; set; }

        public bool AddDedInv2 { get; set; }
        public bool AddDedRev2 { get; set; }
        public decimal AddDedRecAmt2 { get; set; }
        public string AddDedDesc3 { get; set; }
        public decimal AddDedAmt3 { get; set; }
        [Column(DbType = "smalldatetime")]
        public DateTime? AddDedDate3 { get; set; }
        public bool AddDedInv3 { get; set; }
        public bool AddDedRev3 { get; set; }
        public decimal AddDedRecAmt3 { get; set; }
        /// <summary>
        /// Of AMT_REC and the Acc fields, only AccDesc is mapped, as unlimited text outside update
        /// checks.
        /// </summary>
        public decimal AMT_REC { get; set; }
        public string AccBarcode { get; set; }
        public string AccSerial { get; set; }

        [Column(DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string AccDesc { get; set; }

        public string AccProdSuit { get; set; }
        public bool AccSale { get; set; }
        /// <summary>
        /// The supplier, order, note and invoice strings through GstFreeAmt are unmapped.
        /// </summary>
        public string SuppInv { get; set; }
        public string SuppProdCode { get; set; }
        public string Supplier { get; set; }
        public string SuppPackListNo { get; set; }
        public string OrderRef { get; set; }
        public string Notes { get; set; }
        public string CrNoteNo { get; set; }
        public string Color { get; set; }
        public string OffLineInvoice { get; set; }
        public decimal GstFreeAmt { get; set; }

        /// <summary>
        /// ToRepDate is mapped, while the transfer and refund-stock fields after it are not.
        /// </summary>
        [Column(DbType = "smalldatetime")]
        public DateTime? ToRepDate { get; set; }

        public string TrfConsNo { get; set; }
        public string TrfFromBranch { get; set; }
        public int? ProdRfndStkId { get; set; }

        /// <summary>
        /// AddDedDate1Exp through AddDedDate3Exp are each mapped as smalldatetime.
        /// </summary>
        [Column(DbType = "smalldatetime")]
        public DateTime? AddDedDate1Exp { get; set; }

        [Column(DbType = "smalldatetime")]
        public DateTime? AddDedDate2Exp { get; set; }

        [Column(DbType = "smalldatetime")]
        public DateTime? AddDedDate3Exp { get; set; }

        public bool NotStockInd { get; set; }
        public decimal SalesTax { get; set; }
        public string PlanCat { get; set; }

        /// <summary>
        /// PhSentDt and PhRecDt are mapped dates, and the FilRef and AuthNo strings after them are
        /// not.
        /// </summary>
        [Column(DbType = "smalldatetime")]
        public DateTime? PhSentDt { get; set; }

        [Column(DbType = "smalldatetime")]
        public DateTime? PhRecDt { get; set; }

        public string FilRef { get; set; }
        public string AuthNo { get; set; }

        [Column(DbType = "smalldatetime")]
        public DateTime? BatchDt { get; set; }

        public string CntrtTo { get; set; }

        /// <summary>
        /// ContractSentDt, ContractRecDt and ContractDt are mapped, while ContractVia and
        /// ContractNo are not.
        /// </summary>
        [Column(DbType = "smalldatetime")]
        public DateTime? ContractSentDt { get; set; }

        [Column(DbType = "smalldatetime")]
        public DateTime? ContractRecDt { get; set; }

        public string ContractVia { get; set; }
        public string ContractNo { get; set; }

        [Column(DbType = "smalldatetime")]
        public DateTime? ContractDt { get; set; }

        /// <summary>
        /// Every property from StatusID through ExportCustomerPipelinesID is unmapped. EpayStatus
        /// and EpayStaus are two separate properties.
        /// </summary>
        public int? StatusID { get; set; }
        public bool AddDedDescAmt1 { get; set; }
        public bool AddDedDescAmt2 { get; set; }
        public bool AddDedDescAmt3 { get; set; }
        public DateTime? RecDate { get; set; }
        public short? OrigBranchCode { get; set; }
        public decimal ListedPrice { get; set; }
        public string AccountRef { get; set; }
        public int? RfndCode { get; set; }
        public int? RfndInvoice { get; set; }
        public bool NoCommision { get; set; }
        public string PhInvNotes { get; set; }
        public int CreditInvoice { get; set; }
        public int SupCreditStockID { get; set; }
        public int SupCreditSdCode { get; set; }
        public string RANumber { get; set; }
        public int RecMasterCode { get; set; }
        public string PAN { get; set; }
        public string EpayMerchantRef { get; set; }
        public string EpayStatus { get; set; }
        public string PlanTemplateCode { get; set; }
        public string EpayStaus { get; set; }
        public string DiscountCode { get; set; }
        public string DiscountReason { get; set; }
        public string DiscountApprovedBy { get; set; }
        public string CreatedBy { get; set; }
        public int? ExportCustomerPipelinesID { get; set; }

        /// <summary>
        /// RevCarTaxAmnt is mapped with a bare decimal type, while the delivery and back-order
        /// fields after it are not.
        /// </summary>
        [Column(DbType = "decimal")]
        public decimal RevCarTaxAmnt { get; set; }

        public byte? DeliveryTypeID { get; set; }
        public byte? BackorderStatus { get; set; }
        public string BackOrderID { get; set; }

        /// <summary>
        /// PickupDate is mapped, and the target, extraction and e-pay fields that follow are plain
        /// properties.
        /// </summary>
        [Column(DbType = "smalldatetime")]
        public DateTime? PickupDate { get; set; }

        public string TargetCat { get; set; }
        public int? IsPurchExtracted { get; set; }
        public bool iscarrierextracted { get; set; }
        public string EpayTransId { get; set; }
        public string EpayVoucherSerial { get; set; }
        public string EpayMerchantReceiptLines { get; set; }
        public string EpayCustomerReceiptLines { get; set; }

        /// <summary>
        /// PrevContractEnds is mapped, and the refund, extraction, FI, gift card and with-tax
        /// fields after it are unmapped.
        /// </summary>
        [Column(DbType = "smalldatetime")]
        public DateTime? PrevContractEnds { get; set; }

        public bool? IsDirectFromSupplier { get; set; }
        public string RfndReason { get; set; }
        public string RfndApprovedBy { get; set; }
        /// <summary>
        /// These extraction indicators are ints rather than bools, and none of them is mapped.
        /// </summary>
        public int IsRebateRecAmtExtracted { get; set; }
        public int IsCommissionRecAmtExtracted { get; set; }
        public int IsBonus1RecAmtExtracted { get; set; }
        public int IsBonus2RecAmtExtracted { get; set; }
        public int IsAddDed1RecAmtExtracted { get; set; }
        public int IsAddDed2RecAmtExtracted { get; set; }
        public int IsAddDed3RecAmtExtracted { get; set; }
        public DateTime? LastUpdated { get; set; }
        public string FIAccRef { get; set; }
        public DateTime? FIDate { get; set; }
        public string epayGiftCardPan { get; set; }
        public string EpayPIN { get; set; }
        public bool EpayActived { get; set; }
        public string FIExtractedInvoiceNumber { get; set; }
        public string FIExtractedCarrierRevInvoiceNumber { get; set; }
        public string GiftCardNo { get; set; }
        public bool? GiftCardActivated { get; set; }
        public string GiftCardResponse { get; set; }
        public string GiftCardTransactionId { get; set; }
        public int CarrierExtractStatus { get; set; }
        public decimal? ExistingContractVal { get; set; }
        public int? SaleExtractStatus { get; set; }
        public string FISaleAccount { get; set; }
        public string FICostAccount { get; set; }
        public string FIAssetAccount { get; set; }
        public decimal? RebateWithTax { get; set; }
        public decimal? CommissionWithTax { get; set; }
        public decimal? Bonus1WithTax { get; set; }
        public decimal? Bonus2WithTax { get; set; }

        /// <summary>
        /// These totals are nullable decimals mapped with a bare decimal DbType, so a null column
        /// reads as null rather than zero.
        /// </summary>
        [Column(DbType = "decimal")]
        public decimal? TotalCarrierRevenueWithTax { get; set; }

        [Column(DbType = "decimal")]
        public decimal? TotAddDedCarrierRevenueWithTax { get; set; }

        [Column(DbType = "decimal")]
        public decimal? TotAddedAmtNonRevenue { get; set; }

        [Column(DbType = "decimal")]
        public decimal? TotTax { get; set; }

        [Column(DbType = "decimal")]
        public decimal? SalePrice_withAddDed { get; set; }

        /// <summary>
        /// SQL float maps to double here. totRepsCom is kept out of update checks, while
        /// GrossProfit uses the default check.
        /// </summary>
        [Column(DbType = "float", UpdateCheck = UpdateCheck.Never)]
        public double totRepsCom { get; set; }

        [Column(DbType = "float")]
        public double GrossProfit { get; set; }
    }
}
