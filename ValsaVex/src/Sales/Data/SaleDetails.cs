/*
 * Maps a sale line row for LINQ to SQL: each persisted column is a property with a Column
 * attribute, and three associations link the row to sub-detail rows by Code, an accessory type by
 * AccBarcode and a sale header by Invoice. Static methods return expression trees that callers
 * combine into queries, so those filters run as SQL rather than in memory. Clone copies a chosen
 * subset of columns into a fresh instance whose Code stays 0, and Save then inserts it as a new
 * row. Save and Delete both use the context from ClientContext and call SubmitChanges, which
 * flushes every pending change that context tracks, not only this row.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;
using ValsaVex.Inventory.Data;


namespace ValsaVex.Sales.Data
{
	/// <summary>
	/// With no Name given, Table maps the class to a table named after it, SaleDetails.
	/// </summary>
	[Table]
	public class SaleDetails : DataManager, ICloneable
	{
        /// <summary>
        /// Fills the discount and creator strings with empty values and sets MeasuredQty,
        /// IsDocketPrinted, SystemStatus and StatusId to zero or false, so an instance inserted
        /// without setting them writes those values instead of NULL. The date assignments and the
        /// SalesubDetails assignment only restate the defaults the runtime already gives those
        /// members.
        /// </summary>
        public SaleDetails()
        {
            CreatedBy = string.Empty;
            DiscountApprovedBy = string.Empty;
            DiscountCode = string.Empty;
            DiscountReason = string.Empty;
            PickupDate = null;
            PurchDate = null;
            ToRepDate = null;

            Discount = decimal.Zero;
            SystemStatus = 0;
            StatusId = 0;
            MeasuredQty = decimal.Zero;
            IsDocketPrinted = false;

            SalesubDetails = null;

        }

		/// <summary>
		/// A Code of 0, the int default, is what marks a new row for Save; because the column is
		/// IsDbGenerated, inserts never send Code, and after SubmitChanges the generated key is
		/// written back into this property.
		/// </summary>
		[Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
		public int Code { get; set; }

		/// <summary>
		/// Every column in this class uses UpdateCheck.Never, so an UPDATE filters only on Code and
		/// concurrent edits to the same row overwrite each other instead of raising a change
		/// conflict.
		/// </summary>
		[Column(UpdateCheck = UpdateCheck.Never)]
		public int Invoice { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public short BranchCode { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string ConnectRef { get; set; }

		/// <summary>
		/// Name maps the property to a column spelled differently; generated SQL uses the Name
		/// value, not the property name.
		/// </summary>
		[Column(Name = "IMEI", UpdateCheck = UpdateCheck.Never)]
		public string Imei { get; set; }

		[Column(Name = "iscarrierextracted", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
		public bool IsCarrierExtracted { get; set; }

		[Column(Name = "SIM", UpdateCheck = UpdateCheck.Never)]
		public string Sim { get; set; }

		[Column(Name = "PHONETYPE", UpdateCheck = UpdateCheck.Never)]
		public string PhoneType { get; set; }

		[Column(Name = "PLANTYPE", UpdateCheck = UpdateCheck.Never)]
		public string PlanType { get; set; }

		[Column(Name = "CARRIER", UpdateCheck = UpdateCheck.Never)]
		public string Carrier { get; set; }

		[Column(Name = "REBATE", UpdateCheck = UpdateCheck.Never)]
		public decimal Rebate { get; set; }

		[Column(Name = "REBATEDATE", UpdateCheck = UpdateCheck.Never)]
		public DateTime? RebateDate { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal RebateRecAmt { get; set; }

		[Column(Name = "COMMISSION", UpdateCheck = UpdateCheck.Never)]
		public decimal Commission { get; set; }

		[Column(Name = "COMMDATE", UpdateCheck = UpdateCheck.Never)]
		public DateTime? CommDate { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal CommRecAmt { get; set; }

		[Column(Name = "REPCOMMAMT", UpdateCheck = UpdateCheck.Never)]
		public decimal RepCommAmt { get; set; }

		[Column(Name = "PAIDDATE", UpdateCheck = UpdateCheck.Never)]
		public DateTime? PaidDate { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal RepPayAmt { get; set; }

		[Column(Name = "MOB", UpdateCheck = UpdateCheck.Never)]
		public string Mob { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? PurchDate { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal PurchPrice { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal Discount { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal SalePrice { get; set; }

		[Column(Name = "GST", UpdateCheck = UpdateCheck.Never)]
		public decimal Gst { get; set; }

		[Column(Name = "GSTlodge", UpdateCheck = UpdateCheck.Never)]
		public DateTime? GstLodge { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? ActiveDate { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal Bonus1 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? Bonus1ReceiveDate { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal BonusRecAmt1 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal Bonus2 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? Bonus2ReceiveDate { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal BonusRecAmt2 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public byte ContractPeriod { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? ContractEnds { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? ServiceDisconnect { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string AddDedDesc1 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal AddDedAmt1 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? AddDedDate1 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool AddDedInv1 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool AddDedRev1 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal AddDedRecAmt1 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string AddDedDesc2 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal AddDedAmt2 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? AddDedDate2 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool AddDedInv2 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool AddDedRev2 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal AddDedRecAmt2 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string AddDedDesc3 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal AddDedAmt3 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? AddDedDate3 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool AddDedInv3 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool AddDedRev3 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal AddDedRecAmt3 { get; set; }

		[Column(Name = "AMT_REC", UpdateCheck = UpdateCheck.Never)]
		public decimal AmtRec { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string AccBarcode { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string AccSerial { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string AccDesc { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string AccProdSuit { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool AccSale { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string SuppInv { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string SuppProdCode { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string Supplier { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string SuppPackListNo { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string OrderRef { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string Notes { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string CrNoteNo { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string Color { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string OffLineInvoice { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal GstFreeAmt { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? ToRepDate { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string TrfConsNo { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string TrfFromBranch { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public int? ProdRfndStkId { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? AddDedDate1Exp { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? AddDedDate2Exp { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? AddDedDate3Exp { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool NotStockInd { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal SalesTax { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string PlanCat { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? PhSentDt { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? PhRecDt { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string FilRef { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string AuthNo { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? BatchDt { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string CntrtTo { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? ContractSentDt { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? ContractRecDt { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string ContractVia { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string ContractNo { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? ContractDt { get; set; }

		[Column(Name = "StatusID", UpdateCheck = UpdateCheck.Never)]
		public int? StatusId { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool AddDedDescAmt1 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool AddDedDescAmt2 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool AddDedDescAmt3 { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? RecDate { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public short? OrigBranchCode { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal ListedPrice { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string AccountRef { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public int? RfndCode { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public int? RfndInvoice { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool NoCommision { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string PhInvNotes { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public int CreditInvoice { get; set; }

		[Column(Name = "SupCreditStockID", UpdateCheck = UpdateCheck.Never)]
		public int SupCreditStockId { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public int SupCreditSdCode { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string RANumber { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public int RecMasterCode { get; set; }

		/// <summary>
		/// A default in DbType does not reach inserts made through this class: LINQ to SQL sends
		/// every mapped column that is not IsDbGenerated, so Tillid is written as whatever the
		/// property holds, 0 if never set.
		/// </summary>
		[Column(Name = "Tillid", DbType = "int not null default(0)", UpdateCheck = UpdateCheck.Never)]
		public int Tillid { get; set; }

		[Column(Name = "PAN", UpdateCheck = UpdateCheck.Never)]
		public string Pan { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string EpayMerchantRef { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string EpayStatus { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string PlanTemplateCode { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string EpayStaus { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string DiscountCode { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string DiscountReason { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string DiscountApprovedBy { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string CreatedBy { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public int? ExportCustomerPipelinesID { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public decimal RevCarTaxAmnt { get; set; }

		[Column(Name = "DeliveryTypeID", UpdateCheck = UpdateCheck.Never)]
		public byte? DeliveryTypeId { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public byte? BackorderStatus { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string BackOrderID { get; set; }

		[Column(Name = "LastUpdated", DbType = "datetime NULL DEFAULT (NULL)", UpdateCheck = UpdateCheck.Never)]
		public DateTime? LastUpdated { get; set; }

		/// <summary>
		/// For the same reason the GETUTCDATE() default is not applied to rows inserted through
		/// this class; an unset ModifiedDateUTC is sent as DateTimeOffset.MinValue, and neither the
		/// constructor nor Clone sets it.
		/// </summary>
		[Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
		public DateTimeOffset ModifiedDateUTC { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? PickupDate { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string TargetCat { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public int? IsPurchExtracted { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string EpayTransId { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string EpayVoucherSerial { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string EpayMerchantReceiptLines { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string EpayCustomerReceiptLines { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? PrevContractEnds { get; set; }

		/// <summary>
		/// These extract flags are plain ints over NOT NULL columns, so a new instance writes 0 for
		/// each one unless a caller sets it.
		/// </summary>
		[Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
		public int IsRebateRecAmtExtracted { get; set; }

		[Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
		public int IsCommissionRecAmtExtracted { get; set; }

		[Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
		public int IsBonus1RecAmtExtracted { get; set; }

		[Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
		public int IsBonus2RecAmtExtracted { get; set; }

		[Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
		public int IsAddDed1RecAmtExtracted { get; set; }

		[Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
		public int IsAddDed2RecAmtExtracted { get; set; }

		[Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
		public int IsAddDed3RecAmtExtracted { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string FIAccRef { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public DateTime? FIDate { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string EpayGiftCardPan { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string EpayPIN { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public bool EpayActived { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string FIExtractedInvoiceNumber { get; set; }

		[Column(UpdateCheck = UpdateCheck.Never)]
		public string FIExtractedCarrierRevInvoiceNumber { get; set; }

		/// <summary>
		/// Nullable to match the bit NULL column, so a NULL in the database reads back as null
		/// rather than false.
		/// </summary>
		[Column(DbType = "bit NULL", UpdateCheck = UpdateCheck.Never)]
		public bool? GiftCardActivated { get; set; }

		[Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
		public int CarrierExtractStatus { get; set; }

		[Column(DbType = "nvarchar(100) NULL", UpdateCheck = UpdateCheck.Never)]
		public string GiftCardNo { get; set; }

		[Column(DbType = "nvarchar(2000) NULL", UpdateCheck = UpdateCheck.Never)]
		public string GiftCardResponse { get; set; }

		[Column(DbType = "varchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
		public string GiftCardTransactionId { get; set; }

		[Column(DbType = "INT NULL", UpdateCheck = UpdateCheck.Never)]
		public int SaleExtractStatus { get; set; }

		/// <summary>
		/// A nullable property over a NOT NULL column; the constructor's zero is what keeps a fresh
		/// instance from sending NULL here, and the same holds for IsDocketPrinted and SystemStatus
		/// below. Clone does not copy these three, so a clone carries the constructor values.
		/// </summary>
		[Column(Name = "MeasuredQty", DbType = "decimal(19,2) NOT NULL default(0)", UpdateCheck = UpdateCheck.Never)]
		public decimal? MeasuredQty { get; set; }

		[Column(Name = "docketPrinted", DbType = "bit not null default(0)", UpdateCheck = UpdateCheck.Never)]
		public bool? IsDocketPrinted { get; set; }

		[Column(Name = "SystemStatus", DbType = "int default(0) not null", UpdateCheck = UpdateCheck.Never)]
		public int? SystemStatus { get; set; }

		/// <summary>
		/// Without a Column attribute LINQ to SQL neither loads nor saves Qty; the value lives only
		/// on this object, and Clone does not copy it.
		/// </summary>
		public int Qty { get; set; }

	    /// <summary>
	    /// Backing field named by the association's Storage; nothing in this class creates the
	    /// EntitySet, so SalesubDetails reads null on an instance built with new.
	    /// </summary>
	    private EntitySet<SalesSubDetails> salesubDetailsSet;

		/// <summary>
		/// Links the sub-detail rows whose SaleDetailCode equals this Code; the setter swaps the
		/// whole set rather than assigning its contents.
		/// </summary>
		[Association(Storage = "salesubDetailsSet", ThisKey = "Code", OtherKey = "SaleDetailCode")]
		public EntitySet<SalesSubDetails> SalesubDetails
        {
            get { return salesubDetailsSet; }
            set { salesubDetailsSet = value; }
        }

		/// <summary>
		/// EntityRef is a struct, so its default holds no entity and AccTypeLists reads null until
		/// a row is loaded or assigned.
		/// </summary>
		private EntityRef<AccTypeList> accTypeLists;

		/// <summary>
		/// Joins on the AccBarcode string on both sides; a null or unmatched AccBarcode resolves to
		/// no AccTypeList.
		/// </summary>
		[Association(Storage = "accTypeLists", ThisKey = "AccBarcode", OtherKey = "AccBarcode")]
		public AccTypeList AccTypeLists
		{
			get { return accTypeLists.Entity; }
			set { accTypeLists.Entity = value; }
		}

		private EntityRef<SaleControl> saleControls;

		/// <summary>
		/// The header is matched on Invoice alone, so every line sharing an Invoice resolves to the
		/// same SaleControl.
		/// </summary>
		[Association(Storage = "saleControls", ThisKey = "Invoice", OtherKey = "Invoice")]
		public SaleControl SaleControls
		{
			get { return saleControls.Entity; }
			set { saleControls.Entity = value; }
		}

        /// <summary>
        /// These methods return Expression trees rather than delegates so that an IQueryable such
        /// as db.SaleDetails can translate them to SQL; Compile() on one gives the in-memory
        /// equivalent.
        /// </summary>
        public static Expression<Func<SaleDetails, string>> GetAccessoryName()
        {
            return d => d.AccDesc;
        }

        public static Expression<Func<SaleDetails, string>> GetCarrierName()
        {
            return d => d.Carrier;
        }

        public static Expression<Func<SaleDetails, int>> GetId()
        {
            return d => d.Code;
        }

        public static Expression<Func<SaleDetails, string>> GetPhoneName()
        {
            return d => d.PhoneType;
        }

        public static Expression<Func<SaleDetails, decimal>> GetSalePrice()
        {
            return d => d.SalePrice;
        }

        /// <summary>
        /// With toggle true the filter keeps rows whose PurchPrice is nonzero, and with false it
        /// keeps rows whose PurchPrice is exactly 0; a row with PurchPrice 0 passes only
        /// HasPurchPrice(false).
        /// </summary>
        public static Expression<Func<SaleDetails, bool>> HasPurchPrice(bool toggle = true)
        {
            if (toggle)
                return d => d.PurchPrice != 0;

            return d => d.PurchPrice == 0;
        }

        /// <summary>
        /// The lambda captures id, which is sent as a query parameter; Equals on an int translates
        /// to a plain equality test.
        /// </summary>
        public static Expression<Func<SaleDetails, bool>> IdIs(int id)
        {
            return d => d.Code.Equals(id);
        }

        /// <summary>
        /// Contains on the captured sequence becomes a SQL IN list; the sequence is read when the
        /// query runs, not when this method is called, and an empty sequence matches no rows.
        /// </summary>
        public static Expression<Func<SaleDetails, bool>> IdsAre(IEnumerable<int> ids)
        {
            return d => ids.Contains(d.Code);
        }

        public static Expression<Func<SaleDetails, bool>> IsAccessorySale(bool toggle = true)
        {
            return d => d.AccSale == toggle;
        }

        /// <summary>
        /// Compares AccSale against the inverse of toggle, so IsPhoneSale(true) matches AccSale
        /// false and selects the same rows as IsAccessorySale(false); IsPhoneSale(false) matches
        /// accessory rows.
        /// </summary>
        public static Expression<Func<SaleDetails, bool>> IsPhoneSale(bool toggle = true)
        {
            return d => d.AccSale != toggle;
        }

        public static Expression<Func<SaleDetails, bool>> IsNotStockable(bool toggle = true)
        {
            return d => d.NotStockInd == toggle;
        }

        public static Expression<Func<SaleDetails, bool>> InvoiceNoIs(int invoiceNo)
        {
            return d => d.Invoice.Equals(invoiceNo);
        }

        public static Expression<Func<SaleDetails, bool>> InvoiceNumbersAre(IEnumerable<int> numbers)
        {
            return d => numbers.Contains(d.Invoice);
        }

        /// <summary>
        /// A negated IN list: an empty sequence excludes nothing, so every row passes.
        /// </summary>
        public static Expression<Func<SaleDetails, bool>> InvoiceNumbersNot(IEnumerable<int> numbers)
        {
            return d => !numbers.Contains(d.Invoice);
        }

        /// <summary>
        /// Both bounds are inclusive and compared with the full time of day, so an endDate at
        /// midnight drops purchases later that same day; rows with a null PurchDate never match.
        /// </summary>
        public static Expression<Func<SaleDetails, bool>> PurchDateBetween(DateTime startDate, DateTime endDate)
        {
            return d => d.PurchDate.HasValue && d.PurchDate.Value >= startDate && d.PurchDate.Value <= endDate;
        }

        /// <summary>
        /// A null IsPurchExtracted never matches, even when status is 0.
        /// </summary>
        public static Expression<Func<SaleDetails, bool>> PurchExtractStatusIs(int status)
        {
            return d => d.IsPurchExtracted.HasValue && d.IsPurchExtracted.Value == status;
        }

	    /// <summary>
	    /// Copies only a chosen set of columns. Code stays 0, so Save on the clone inserts a new
	    /// row, and uncopied columns such as Sim, Mob, CommDate and the extract flags keep the
	    /// constructor's values or their type defaults. Associations and Qty are not copied either.
	    /// The four strings the constructor fills are null-coalesced, so the clone never carries
	    /// null in them.
	    /// </summary>
	    public object Clone()
	    {
            var clone = new SaleDetails
                {
                    AccBarcode = AccBarcode,
                    AccDesc = AccDesc,
                    AccountRef = AccountRef,
                    AccSerial = AccSerial,
                    AccSale = AccSale,
                    AmtRec = AmtRec,
                    BranchCode = BranchCode,
                    Carrier = Carrier,
                    Color = Color,
                    Commission = Commission,
                    CreatedBy = CreatedBy ?? string.Empty,
                    Discount = Discount,
                    DiscountApprovedBy = DiscountApprovedBy ?? string.Empty,
                    DiscountCode = DiscountCode ?? string.Empty,
                    DiscountReason = DiscountReason ?? string.Empty,
                    Gst = Gst,
                    GstFreeAmt = GstFreeAmt,
                    Imei = Imei,
                    Invoice = Invoice,
                    ListedPrice = ListedPrice,
                    Notes = Notes,
                    NotStockInd = NotStockInd,
                    OrderRef = OrderRef,
                    OrigBranchCode = OrigBranchCode,
                    Pan = Pan,
                    PlanType = PlanType,
                    PhoneType = PhoneType,
                    ProdRfndStkId = ProdRfndStkId,
                    PurchDate = PurchDate,
                    PurchPrice = PurchPrice,
                    RANumber = RANumber,
                    Rebate = Rebate,
                    RebateRecAmt = RebateRecAmt,
                    RfndCode = RfndCode,
                    RfndInvoice = RfndInvoice,
                    SalePrice = SalePrice,
                    SalesTax = SalesTax,
                    StatusId = StatusId,
                    Supplier = Supplier,
                    SuppInv = SuppInv,
                    SuppProdCode = SuppProdCode,
                    SuppPackListNo = SuppPackListNo,
                    ToRepDate = ToRepDate,
                    TrfConsNo = TrfConsNo,
                    TrfFromBranch = TrfFromBranch,
                };

	        return clone;
	    }

        /// <summary>
        /// DeleteOnSubmit needs this object to be tracked by the same context, for example because
        /// it was loaded through it; otherwise LINQ to SQL throws InvalidOperationException.
        /// </summary>
        public void Delete()
        {
            var db = ClientContext;
            db.SaleDetails.DeleteOnSubmit(this);
            // Issues a DELETE keyed on Code and, in the same submit, any other changes pending in
            // that context.
            db.SubmitChanges();
        }

        /// <summary>
        /// Takes one of three paths. Code of 0 or less inserts. A positive Code on an object this
        /// context does not track is attached as modified when its row exists, so SubmitChanges
        /// writes every column as an UPDATE; Attach(entity, true) is accepted only because every
        /// column has UpdateCheck.Never. With no such row it is inserted. An object this context
        /// already tracks is only submitted.
        /// </summary>
        public void Save()
        {
            var db = ClientContext;

            // a code of 0 or less means a new record
            if (this.Code <= 0)
                db.SaleDetails.InsertOnSubmit(this);
            else if (db.SaleDetails.GetOriginalEntityState(this) == null)
            {
                // Any becomes an EXISTS query for this Code and loads no entity, so no tracked
                // copy is created that would clash with the Attach below. In the insert branch the
                // positive Code is not sent, because the column is IsDbGenerated; after the submit
                // Code holds the key the database assigned, so a Code of 900 with no matching row
                // ends up as a different number.
                if (db.SaleDetails.Any(d => d.Code.Equals(this.Code)))
                    db.SaleDetails.Attach(this, true);
                else
                    db.SaleDetails.InsertOnSubmit(this);
            }
            // For an object already tracked, SubmitChanges compares current values with the
            // originals and updates only the changed columns, sending nothing when there are none.
            // After an insert Code holds the generated key, so a second Save on the same context
            // takes the tracked path.
            db.SubmitChanges();
        }
	}
}
