/*
 * Holds plain data records for invoices, refunds, timesheets, daily reconciliation, payments,
 * products, suppliers, users and logs, all in one nested namespace that this global alias exposes
 * to every file in the compilation. Most types are property bags with no logic. A few constructors
 * start their lists, strings and totals at empty values so callers can fill them without null
 * checks. The only arithmetic is in SalesItemProductInformation, where SalePrice and PurchasePrice
 * scale a stored unit value by MeasuredQty, and DiscountedAmount and GrossProfit are worked out
 * from those on every read. DailyReconciliation, SalesheaderLine and SalesDataInformationSync
 * group smaller row types into one object, while SalesProductReport and SalesBasicData carry
 * similar figures as flat rows with no derived prices.
 */
global using PublicModelInformation = ValsaVex.Publicmodels.PublicModelInformation;
using System;
using System.Collections.Generic;
using ValsaVex.Sales.Entity;
using ValsaVex.Tool;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Publicmodels
{
   namespace PublicModelInformation
    {
       /// <summary>
       /// Identifies an invoice and the items on it that are being refunded or cancelled.
       /// </summary>
       public class SalesRefundCancelItems
       {
           /// <summary>
           /// Invoicenumber is text, while the item codes held in SalerefundItems are integers.
           /// </summary>
           public string Invoicenumber { get; set; }
           /// <summary>
           /// Not initialised, so it is null until assigned; callers must set a list before adding
           /// items or iterating.
           /// </summary>
           public List<SaleRefundItems> SalerefundItems { get; set; }
           
       }
       /// <summary>
       /// Pairs a sold item code with the code of the item refunded against it.
       /// </summary>
       public class SaleRefundItems
       {
           /// <summary>
           /// Each entry links one sold item code to one refund item code, so an invoice refunding
           /// several items carries several entries in the parent list.
           /// </summary>
           public int ItemCode { get; set; }
           public int RefundItemCode{get;set;}
       }

       /// <summary>
       /// Marked serialisable so instances can be handled by the .NET serialisation formatters.
       /// </summary>
       [Serializable]
       public class AjaxRsultsTimeSheetEntity
       {
           /// <summary>
           /// Apart from id, every field is a string, including the date and the start and end
           /// times, so any parsing or formatting of them happens outside this class.
           /// </summary>
           public int id { get; set; }
           public string tsdate { get; set; }
           public string stdatetimehhmm { get; set; }
           public string endtimehhmm { get; set; }
           public string lunch { get; set; }
           public string tscate { get; set; }
           public string tscateid { get; set; }
           public string tbranchname { get; set; }
           public string temployeename { get; set; }
           public string referencetype { get; set; }
       }

       /// <summary>
       /// Carries one registration request as entered. NumberOfLocation and PrivacyAccepted are the
       /// only non-string fields, so they read 0 and false when a form or serialiser leaves them
       /// out.
       /// </summary>
       public class RegistrationExternal
       {
           public string CompanyName { get; set; }
           public string ShortCompanyName { get; set; }
           public string FirstName { get; set; }
           public string LastName { get; set; }
           public string PhoneNo { get; set; }
           public string Country { get; set; }
           public string Address { get; set; }
           public string ContactEmail { get; set; }
           public string PlanTypeSelected { get; set; }
           public string PayrollType { get; set; }
           public string Password { get; set; }
           public int NumberOfLocation { get; set; }
           public string SpecialNotes { get; set; }
           public bool PrivacyAccepted { get; set; }
           public String BranchName { get; set; }
           public string RegType { get; set; }
       }
 
       // Time Sheet
       public class TimeSheetSummary
       {
           /// <summary>
           /// Both ends of the period are nullable, as are TotalTimeWorked and IsMultiRecords, so a
           /// summary can exist with none of them set and each needs a HasValue check before use.
           /// </summary>
           public DateTime? StartDate { get; set; }
           public DateTime? EndDate { get; set; }
           public string Branch { get; set; }
           public String EmployeeName { get; set; }
           public double? TotalTimeWorked { get; set; }
           public String InImageName { get; set; }
           public String OutImageName { get; set; }
           public string InGeoAddress { get; set; }
           public string OutGeoAddress { get; set; }
           public bool? IsMultiRecords { get; set; }
           //Added for Current Check in status -21.02.2014
           public string CurrentStatus { get; set; }
           /// <summary>
           /// Not created by this class, so it is null until a Contact is assigned.
           /// </summary>
           public Contact ContactInformation { get; set; }
       }

       // Time Sheet
       public class Contact
       {
           /// <summary>
           /// Phone, Mobile, Email, Address and Suburb are independent strings with no format rules
           /// applied here.
           /// </summary>
           public String Phone { get; set; }
           public string Email { get; set; }
           public string Address { get; set; }
           public string Suburb { get; set; }
           public string Mobile { get; set; }

       }

        // Phone And Product summary
       public class PhoneMainSummaryInformation
       {

           /// <summary>
           /// Groups the phone summaries for one branch; each PhoneSummmaryInformation also has its
           /// own BranchName, and this class does not keep the two in step.
           /// </summary>
           public string BranchName { get; set; }
           /// <summary>
           /// Null until assigned, unlike the ProductList inside each element, which that element's
           /// constructor creates.
           /// </summary>
           public List<PhoneSummmaryInformation> PhonesummaryDetails { get; set; }
       }
       /// <summary>
       /// One phone type at a branch with its quantity and the products behind it. Qty is stored
       /// independently of ProductList.Count, so the two can differ.
       /// </summary>
       public class PhoneSummmaryInformation
       {
         /// <summary>
         /// Leaves Qty at 0 and the two strings at null; only ProductList is given a new object.
         /// </summary>
         public PhoneSummmaryInformation()
         {
             BranchName = BranchName;
             PhoneType = PhoneType;
             Qty = Qty;
             // ProductList starts as an empty list so callers can add products without a null
             // check.
             ProductList = new List<SubProductList>();
         }
         public int Qty { get; set; }
         public string PhoneType { get; set; }
         public string BranchName { get; set; }
 
         /// <summary>
         /// Each instance gets its own list from the constructor, so adding to one summary never
         /// affects another.
         /// </summary>
         public List<SubProductList> ProductList { get; set; }
       }
       /// <summary>
       /// Same shape as PhoneSummmaryInformation without the phone type and quantity, grouping
       /// products by branch alone.
       /// </summary>
       public class ProductSummaryInformation
       {

           /// <summary>
           /// BranchName stays null after construction; only ProductList is created.
           /// </summary>
           public ProductSummaryInformation() 
           {
               BranchName = BranchName;
               // ProductList starts as an empty list so callers can add products without a null
               // check.
               ProductList = new List<SubProductList>();
           }
           public string BranchName { get; set; }
           public List<SubProductList> ProductList { get; set; }
       }

       /// <summary>
       /// One stock product row. Every numeric and date field is nullable, so any of them can be
       /// left unset. PurchasePriceExGST and PurchasePrice, and SalesPriceExGst and SalePrice, are
       /// separate fields with no conversion between them.
       /// </summary>
       public class SubProductList
       {
           private decimal? _salesprice = 0.0M;
           public string BranchName { get; set; }
           public string BarCode { get; set; }
           public string IMEI { get; set; }
           public string ProductType { get; set; }
           public string ProductCode { get; set; }
           /// <summary>
           /// Nullable, so a missing quantity reads as null rather than zero, and totals must
           /// decide how to treat null apart from 0.
           /// </summary>
           public int? ProductQty { get; set; }
           public decimal? PurchasePriceExGST { get; set; }
           public decimal? SalesPriceExGst { get; set; }
           public decimal? PurchasePrice { get; set; }
           public decimal? SalePrice { get; set; }

           public DateTime? EntryDate { get; set; }
           public DateTime? PurchaseDate { get; set; }
           public string Color { get; set; }
       }

        
       //Salesheader print or email invoice
       public class SalesInformation
       {
           /// <summary>
           /// Null until assigned; each header placed in it starts with its own empty line list.
           /// </summary>
           public List<SalesheaderLine> SalesHeaderLines { get; set; }
       }
       /// <summary>
       /// An invoice header with its lines. TotalSalePrice and TotalPaymentAmount are plain stored
       /// values, not sums of InvoiceLineDetails, so code that edits the lines must update them
       /// itself.
       /// </summary>
       public class SalesheaderLine
       {

           /// <summary>
           /// BranchCode is a short here and in InvoiceLineDetails, while UserBranchAlocation and
           /// PaymentTypeBranchMappingEntity hold branch codes as strings, so moving between them
           /// needs a parse or ToString.
           /// </summary>
           public short BranchCode { get; set; }

           public int Code { get; set; }

           public string CreatedBy { get; set; }

           public int CustomerId { get; set; }


           public string InternalRef { get; set; }


           /// <summary>
           /// Invoice is an int here, while Payment.Invoice and SalesItemProductInformation.Invoice
           /// are strings.
           /// </summary>
           public int Invoice { get; set; }

           /// <summary>
           /// Nullable, so null is distinct from a stored 0.
           /// </summary>
           public int? IsSaleExtracted { get; set; }


           public string NotesInv { get; set; }


           public string OrderNo { get; set; }


           public string PromoType { get; set; }

           public DateTime? SaleDate { get; set; }

           public string SaleInd { get; set; }


           public string SaleLocation { get; set; }


           public string SalesRep { get; set; }

           public decimal TotalSalePrice { get; set; }

           public decimal TotalPaymentAmount { get; set; }

           public short InvStatus { get; set; }

           public DateTime? LastUpdated { get; set; }

           public List<InvoiceLineDetails> InvoiceLineDetails { get; set; }

           /// <summary>
           /// Starts with an empty line list so lines can be added at once. An invoice with no
           /// lines keeps an empty list, not null.
           /// </summary>
           public SalesheaderLine()
           {
               InvoiceLineDetails = new List<InvoiceLineDetails>();
           }

       }

       /// <summary>
       /// One invoice line. The AddDed fields come in three parallel slots (1, 2 and 3), each with
       /// its own description, amount, date, expiry date, flags and received amount; keep the slots
       /// in step when adding fields.
       /// </summary>
       public class InvoiceLineDetails
       {

           /// <summary>
           /// Code identifies the line and Invoice ties it to its header by number; no object
           /// reference back to a SalesheaderLine is kept.
           /// </summary>
           public int Code { get; set; }


           public int Invoice { get; set; }


           public short BranchCode { get; set; }


           public string ConnectRef { get; set; }


           public string Imei { get; set; }

           public bool IsCarrierExtracted { get; set; }


           public string Sim { get; set; }


           public string PhoneType { get; set; }


           public string PlanType { get; set; }


           public string Carrier { get; set; }


           /// <summary>
           /// Rebate, Commission and the two bonuses each have an amount, a date and a received
           /// amount; the received figures are stored separately and can differ from the amounts.
           /// </summary>
           public decimal Rebate { get; set; }

           public DateTime? RebateDate { get; set; }

           public decimal RebateRecAmt { get; set; }

           public decimal Commission { get; set; }

           public DateTime? CommDate { get; set; }

           public decimal CommRecAmt { get; set; }

           public decimal RepCommAmt { get; set; }

           public DateTime? PaidDate { get; set; }

           public decimal RepPayAmt { get; set; }


           public string Mob { get; set; }

           public DateTime? PurchDate { get; set; }

           /// <summary>
           /// PurchPrice, Discount, SalePrice, Gst and SalesTax are stored independently; unlike
           /// SalesItemProductInformation, nothing here scales by MeasuredQty or applies Discount.
           /// </summary>
           public decimal PurchPrice { get; set; }

           public decimal Discount { get; set; }

           public decimal SalePrice { get; set; }

           public decimal Gst { get; set; }

           public DateTime? GstLodge { get; set; }


           public DateTime? ActiveDate { get; set; }


           public decimal Bonus1 { get; set; }


           public DateTime? Bonus1ReceiveDate { get; set; }


           public decimal BonusRecAmt1 { get; set; }


           public decimal Bonus2 { get; set; }


           public DateTime? Bonus2ReceiveDate { get; set; }


           public decimal BonusRecAmt2 { get; set; }

           /// <summary>
           /// A byte, so it holds 0 to 255; casting a larger int such as 300 in an unchecked
           /// context wraps to 44.
           /// </summary>
           public byte ContractPeriod { get; set; }

           /// <summary>
           /// ContractEnds and PrevContractEnds are separate nullable dates, and neither is derived
           /// from ContractPeriod here.
           /// </summary>
           public DateTime? ContractEnds { get; set; }

           public DateTime? ServiceDisconnect { get; set; }

           /// <summary>
           /// Slot 1 is spread over this group plus AddDedDate1Exp and AddDedDescAmt1 further down;
           /// slots 2 and 3 follow the same split, so a new slot field needs three matching
           /// additions.
           /// </summary>
           public string AddDedDesc1 { get; set; }

           public decimal AddDedAmt1 { get; set; }

           public DateTime? AddDedDate1 { get; set; }

           public bool AddDedInv1 { get; set; }

           public bool AddDedRev1 { get; set; }

           public decimal AddDedRecAmt1 { get; set; }


           public string AddDedDesc2 { get; set; }

           public decimal AddDedAmt2 { get; set; }

           public DateTime? AddDedDate2 { get; set; }

           public bool AddDedInv2 { get; set; }

           public bool AddDedRev2 { get; set; }

           public decimal AddDedRecAmt2 { get; set; }


           public string AddDedDesc3 { get; set; }

           public decimal AddDedAmt3 { get; set; }

           public DateTime? AddDedDate3 { get; set; }

           public bool AddDedInv3 { get; set; }

           public bool AddDedRev3 { get; set; }

           public decimal AddDedRecAmt3 { get; set; }

           /// <summary>
           /// A single received total for the line, kept apart from the per-slot and per-bonus
           /// received amounts.
           /// </summary>
           public decimal AmtRec { get; set; }


           public string AccBarcode { get; set; }


           public string AccSerial { get; set; }


           public string AccDesc { get; set; }


           public string AccProdSuit { get; set; }

           public bool AccSale { get; set; }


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

           public DateTime? ToRepDate { get; set; }


           public string TrfConsNo { get; set; }


           public string TrfFromBranch { get; set; }


           public int? ProdRfndStkId { get; set; }

           public DateTime? AddDedDate1Exp { get; set; }

           public DateTime? AddDedDate2Exp { get; set; }

           public DateTime? AddDedDate3Exp { get; set; }

           public bool NotStockInd { get; set; }

           public decimal SalesTax { get; set; }


           public string PlanCat { get; set; }

           public DateTime? PhSentDt { get; set; }

           public DateTime? PhRecDt { get; set; }


           public string FilRef { get; set; }


           public string AuthNo { get; set; }

           public DateTime? BatchDt { get; set; }


           public string CntrtTo { get; set; }

           public DateTime? ContractSentDt { get; set; }

           public DateTime? ContractRecDt { get; set; }


           public string ContractVia { get; set; }


           public string ContractNo { get; set; }

           public DateTime? ContractDt { get; set; }

           public int? StatusId { get; set; }

           public bool AddDedDescAmt1 { get; set; }

           public bool AddDedDescAmt2 { get; set; }

           public bool AddDedDescAmt3 { get; set; }

           public DateTime? RecDate { get; set; }

           public short? OrigBranchCode { get; set; }

           public decimal ListedPrice { get; set; }


           public string AccountRef { get; set; }

           /// <summary>
           /// RfndCode and RfndInvoice are nullable, so null is distinct from a link, while
           /// CreditInvoice, SupCreditStockId and SupCreditSdCode are plain ints that read 0 when
           /// unset.
           /// </summary>
           public int? RfndCode { get; set; }

           public int? RfndInvoice { get; set; }

           public bool NoCommision { get; set; }


           public string PhInvNotes { get; set; }

           public int CreditInvoice { get; set; }

           public int SupCreditStockId { get; set; }

           public int SupCreditSdCode { get; set; }


           public string RANumber { get; set; }

           public int RecMasterCode { get; set; }


           public string Pan { get; set; }


           public string EpayMerchantRef { get; set; }


           public string EpayStatus { get; set; }


           public string PlanTemplateCode { get; set; }


           public string EpayStaus { get; set; }


           public string DiscountCode { get; set; }


           public string DiscountReason { get; set; }


           public string DiscountApprovedBy { get; set; }


           public string CreatedBy { get; set; }

           public int? ExportCustomerPipelinesID { get; set; }

           public decimal RevCarTaxAmnt { get; set; }

           public byte? DeliveryTypeId { get; set; }

           public byte? BackorderStatus { get; set; }


           public string BackOrderID { get; set; }

           public DateTime? PickupDate { get; set; }


           public string TargetCat { get; set; }

           public int? IsPurchExtracted { get; set; }


           public string EpayTransId { get; set; }


           public string EpayVoucherSerial { get; set; }


           public string EpayMerchantReceiptLines { get; set; }


           public string EpayCustomerReceiptLines { get; set; }

           public DateTime? PrevContractEnds { get; set; }

           /// <summary>
           /// A decimal, so fractional quantities such as 0.5 can be stored; this class does no
           /// arithmetic with it.
           /// </summary>
           public decimal MeasuredQty { get; set; }
       }
       // Payment And Damages start
       public class OnlinePaymentDetailMail
       {
           /// <summary>
           /// AmountPaid is text while both dates are non-nullable, so an unset date reads as
           /// DateTime.MinValue.
           /// </summary>
           public string CompanyName { get; set; }
           public string LoginCode { get; set; }
           public DateTime DatePaid { get; set; }
           public string AmountPaid { get; set; }
           public DateTime NextBillingDate { get; set; }
           public string UserPaidOnline { get; set; }
       }
       public class OnlineAccountRestricted
       {
           /// <summary>
           /// DateJoined is held as text, unlike the DateTime fields in OnlinePaymentDetailMail.
           /// </summary>
           public string CompanyName { get; set; }
           public string LoginCode { get; set; }
           public String Reason { get; set; }
           public String DateJoined { get; set; }
       }


       //Timesheet Summary Details

      

       public class TimesheetWeeklyStructure
       {
            /// <summary>
            /// Names start as empty strings and hours at zero, so a week with no entries still has
            /// usable values.
            /// </summary>
            public TimesheetWeeklyStructure()
            {
                BranchName= string.Empty;
                EmployeeName = string.Empty;
                TotalWorkedHours = 0.0;
                WorkStructue = new List<WorkStructure>();
            }
           /// <summary>
           /// TotalWorkedHours is stored, not summed from WorkStructue, so whoever adds entries
           /// must add to it too: entries of 7.5 and 8 hours leave the total at 0 until 15.5 is
           /// assigned.
           /// </summary>
           public String EmployeeName { get; set; }
           public String BranchName { get; set; }
           /// <summary>
           /// One WorkStructure per entry; the list is neither sorted nor deduplicated here, so a
           /// date can appear more than once.
           /// </summary>
           public List<WorkStructure> WorkStructue { get; set; }
           public Double TotalWorkedHours { get; set; }
       }
       /// <summary>
       /// Hours worked on one queried date. The date is nullable and may be absent.
       /// </summary>
       public class WorkStructure
       {
           /// <summary>
           /// A double, so sums of many entries can carry binary rounding, for example 0.1 + 0.2
           /// giving 0.30000000000000004.
           /// </summary>
           public Double HoursWorked { get; set; }
           public DateTime? CurrentQeryDate { get; set; }
       }

       


       #region ProductGroup
       /// <summary>
       /// GST is a string here, while ProductGroupScreenDisplay holds it as a nullable decimal, so
       /// moving between the two needs parsing.
       /// </summary>
       public class ProductGroupDisplay
       {
           public string ProductGroup { get; set; }

           public string Category { get; set; }

           public string SpeedButtonRegion { get; set; }

           public string GST { get; set; }

       }
       public class ProductGroupScreenDisplay
       {
           public string ProductGroup { get; set; }
           public string DisplayDescription { get; set; }
           /// <summary>
           /// Nullable, so null is distinct from a stored 0.
           /// </summary>
           public decimal? GSTValue { get; set; }
       }
       #endregion

        #region "  Supplier   "
       /// <summary>
       /// SettlementDays is a nullable int while SettlementDay and SettlementMonths are nullable
       /// shorts; each can be null independently of the others.
       /// </summary>
       public class Supplier
       {
           public string Name { get; set; }
           public string Address { get; set; }
           public string Suburb { get; set; }
           public string Post { get; set; }
           public string Phone { get; set; }
           public bool Discontinued { get; set; }
           public string SupplierType { get; set; }
           public string Fax { get; set; }
           public string Email { get; set; }
           public string ConName { get; set; }
           public string SuppAcc { get; set; }
           public int? SettlementDays { get; set; }
           public short? SettlementDay { get; set; }
           public short? SettlementMonths { get; set; }
           public string MasterBilling { get; set; }
       }
       #endregion

       #region USER DETAILS 
       /// <summary>
       /// BranchAlocation is not created here and stays null until assigned, so code reading it
       /// must allow for null as well as an empty list.
       /// </summary>
       public class UserDetails
       {
           public int ID { get; set; }
           public string FirstName { get; set; }
           public string SurName { get; set; }
           public string UserName { get; set; }
           public string UserType { get; set; }
           public string UserPassword { get; set; }
           /// <summary>
           /// Stored as a byte rather than a bool, so any value from 0 to 255 can appear.
           /// </summary>
           public byte UseSMS { get; set; }
           public DateTime? LogTime { get; set; }
           public bool LogoutUser { get; set; }
           public string Address { get; set; }
           public string Suburb { get; set; }
           public string Phone { get; set; }
           public string Mobile { get; set; }
           public string Email { get; set; }
           public bool IsImageAvailable { get; set; }
           public List<UserBranchAlocation> BranchAlocation { get; set; }

       }
       public class UserBranchAlocation
       {
           public string BranchCode { get; set; }
           public string BranchName { get; set; }
       }
       #endregion

       #region PRODUCT COMBO 

       /// <summary>
       /// Header of a product combo: its barcode, retail price, parent barcode and the items
       /// attached.
       /// </summary>
       public class ProductComboInformationHeader
       {
           /// <summary>
           /// ComboRetailPrice reads 0 when unset, and ComboItemList is null until assigned.
           /// </summary>
           public string ProductComboBarcode { get; set; }
           public decimal  ComboRetailPrice { get; set; }
           public string ParentBarCode { get; set; }
           public string CategoryList { get; set; }
           public List<ProductComboItemsAttached> ComboItemList { get; set; }
       }


       /// <summary>
       /// ComboBarcode is a separate value from the header's ProductComboBarcode; nothing here
       /// keeps the two equal.
       /// </summary>
       public class ProductComboItemsAttached
       {
           public string ComboItemText { get; set; }

           public string CategoryName { get; set; }

           public string ComboBarcode { get; set; }
           
       }

       /// <summary>
       /// CreateDate and ModifiedDate are nullable, so either may be absent.
       /// </summary>
       public class ProductBarcodeAttachment
       {
           public int Code { get; set; }
           public string BarCode { get; set; }
           public string CategoryName  { get; set; }
           public DateTime? CreateDate { get; set; }
           public DateTime?  ModifiedDate { get; set; }
       }

       /// <summary>
       /// A combo together with the items allocated to it.
       /// </summary>
       public class ProductComboAttachment
       {
           /// <summary>
           /// Both properties are null until assigned.
           /// </summary>
           public ProductPropertyCombo Combo { get; set; }
           public List<ProductComboAllocation> ComboItems{ get;set;  }

       }
       #endregion

       #region TimeSheet Category Summary 

       /// <summary>
       /// Time per category for one employee at one branch, split into dated segments.
       /// </summary>
       public class TimesheetCategorySummary
       {

           public string EmployeeFullName { get; set; }

           public string BranchName { get; set; }

           public string CategoryName { get; set; }

           /// <summary>
           /// Null until assigned; segments are not ordered or merged here, so two segments with
           /// the same EntryDate stay separate.
           /// </summary>
           public List<TimesheetSegmentInformation> SegmentInformation { get; set; }

       }

       public class TimesheetSegmentInformation
       {
           /// <summary>
           /// EntryDate is a non-nullable DateTime and TotalTime a decimal, unlike the double hours
           /// in WorkStructure.
           /// </summary>
           public DateTime EntryDate { get; set; }
           public decimal TotalTime { get; set; }
       }
       #endregion

       #region Payment type Branch Details
       /// <summary>
       /// Links a payment type to a branch and till number, with the host it is allocated to.
       /// </summary>
       public class PaymentTypeBranchMappingEntity
       {
           /// <summary>
           /// BranchCode is a string here while TillNumber is a short, matching Tillid on Payment
           /// and Till on DailyReconciliationHeader.
           /// </summary>
           public int id { get; set; }
           public string BranchCode { get; set; }
           public short TillNumber { get; set; }
           public int PaymentTypeId { get; set; }
           public string AllocatedHost { get; set; }
       }

       #endregion



       /// <summary>
       /// ItemCount is stored separately from the array, and the array is null until assigned, so
       /// ItemCount and SalesProducSummary.Length can differ.
       /// </summary>
       public class SalesReportInformation
       {
           public string BranchName { get; set; }
           public int ItemCount { get; set; }
           /// <summary>
           /// An array rather than the List used elsewhere, so its length is fixed once assigned.
           /// </summary>
           public ProductSummary[] SalesProducSummary { get; set; }
       }

       /// <summary>
       /// Total and TotalSaleValue are stored, not computed from the list; for two items whose
       /// SalePrice reads 37.50 and 12.50, a matching TotalSaleValue would be 50.00, taken from the
       /// scaled getters.
       /// </summary>
       public class ProductSummary
       {
           public int Total { get; set; }
           public decimal TotalSaleValue { get; set; }
           public string ProductDescription { get; set; }
           public List<SalesItemProductInformation> SalesItemProductInformationlist { get; set; }
       }

       /// <summary>
       /// One sold line in a sales report. SalePrice, PurchasePrice, DiscountedAmount and
       /// GrossProfit are derived from MeasuredQty and Discount, so set those two before reading
       /// the prices.
       /// </summary>
       public class SalesItemProductInformation
       {
           /// <summary>
           /// The price backing fields hold unscaled values; only the getters apply MeasuredQty.
           /// </summary>
           private decimal _saleprice, _purchaseprice, _grossprofitholder;
           public string CustomerName { get; set; }
           public string BranchName { get; set; }
           public DateTime? SaleDate { get; set; }
           public string Invoice { get; set; }
           public decimal AmountReceived { get; set; }
           public string ProductDescription { get; set; }
           public bool isAccessorySale { get; set; }
           public string Barcode { get; set; }
           public decimal SalesTax { get; set; }
           public decimal GST { get; set; }
           public string PayType { get; set; }
           public int PayTypeCount { get; set; }
           /// <summary>
           /// Drives the scaling in SalePrice and PurchasePrice, so changing it changes both
           /// prices, DiscountedAmount and GrossProfit on the next read.
           /// </summary>
           public decimal MeasuredQty { get; set; }
           /// <summary>
           /// A percentage, so 10 means ten percent; zero or below is ignored by DiscountedAmount
           /// and GrossProfit.
           /// </summary>
           public decimal Discount { get; set; }

           /// <summary>
           /// Stored as a unit price. The getter multiplies it by MeasuredQty only when MeasuredQty
           /// is above 1, so a stored 12.50 reads as 37.50 for MeasuredQty 3. Quantities of 1 or
           /// less, including fractions such as 0.5 and zero, return 12.50 unchanged.
           /// </summary>
           public decimal SalePrice 
           { 
               get 
               {
                   var raw_quantity = _saleprice;
                   if (MeasuredQty > 1) return raw_quantity * MeasuredQty;
                   return raw_quantity;
               } 
               // The setter stores exactly what it is given, so a value read from this property
               // and assigned back is scaled again: 37.50 read with MeasuredQty 3 and stored back
               // reads as 112.50.
               set { _saleprice = value; } 
           }
           public decimal PurchasePrice 
           {
               get 
               {
                   // Same quantity rule as SalePrice, and a zero purchase price stays zero. A
                   // stored 8.00 with MeasuredQty 2.5 reads as 20.00.
                   bool ismultiply = MeasuredQty > 1;
                   bool not0 = _purchaseprice != 0;
                   if (ismultiply && not0)
                   {
                       return MeasuredQty * _purchaseprice;
                   }
                   return _purchaseprice;
               } 
               set 
               { 
                   // Stores the value as given, with the same round trip as SalePrice: 20.00 read
                   // with MeasuredQty 2.5 and assigned back reads as 50.00.
                   _purchaseprice = value; 
               } 
           }

           //Derived field
           public string DiscountedAmount 
           { 
               // Discount is a percentage taken from the quantity-scaled SalePrice. For SalePrice
               // 37.50 and Discount 10 the result is 3.75, rendered with "F" in the current
               // culture. A Discount of zero or below always yields zero in the same format.
               get 
               {
                   decimal discount_val = 0.00M;
                   if (this.Discount > 0)//only use discount if it is greater than 0
                   {
                       var actual_saleprice = this.SalePrice;
                       var actual_purchaseprice = this.PurchasePrice;

                       var discnt_rate = this.Discount;
                       // Discount is not capped, so 150 on a sale of 12.50 gives 18.75, more than
                       // the price. "F" without a precision uses the current culture's default
                       // number of decimal digits.
                       var discent_amount = actual_saleprice * (discnt_rate / 100) ;
                       discount_val = discent_amount;
                       // Returned as text, so callers adding it to other figures must parse it
                       // back in the same culture.
                       return discount_val.ToString("F");
                   }
                   return discount_val.ToString("F");
               } 
           }

           /// <summary>
           /// Computed on every read from the quantity-scaled SalePrice and PurchasePrice, less the
           /// percentage discount when Discount is above zero. For 37.50 sale, 20.00 purchase and
           /// 10 percent, that is 37.50 - (3.75 + 20.00) = 13.75.
           /// </summary>
           public decimal GrossProfit
           {
               get
               {
                   // Starts at zero, which is what the catch returns if the failure comes before
                   // the first assignment.
                   decimal _total_gp = 0.00M;
                   decimal discount_val = 0.00M;
                   bool condition_discount_applied = this.Discount > 0;
                   // Both getters run here, before the try block, so an exception raised while
                   // scaling them by MeasuredQty reaches the caller instead of the catch.
                   var actual_saleprice = this.SalePrice;
                   var actual_purchaseprice = this.PurchasePrice;

                   try
                   {
                       if (condition_discount_applied)
                       {
                           var discnt_rate = this.Discount;
                           var discent_amount = actual_saleprice * (discnt_rate / 100);
                           discount_val = discent_amount;
                           // The discount and the purchase cost are both taken off the sale price;
                           // with Discount 150, sale 12.50 and purchase 8.00 this gives 12.50 -
                           // (18.75 + 8.00) = -14.25.
                           _total_gp = actual_saleprice - (discount_val + actual_purchaseprice);
                           // The "#.00" round trip rounds to two decimals in the current culture
                           // and parses back in the same culture. A value such as 13.756 becomes
                           // 13.76.
                           _total_gp = decimal.Parse(_total_gp.ToString("#.00"));
                           return _total_gp;
                       }
                       // Without a discount the result is scaled sale minus scaled purchase, for
                       // example 37.50 - 20.00 = 17.50.
                       _total_gp = actual_saleprice - actual_purchaseprice;
                       _total_gp = decimal.Parse(_total_gp.ToString("#.00"));
                       return _total_gp;
                   }
                   catch
                   {
                       // If anything above throws, whatever _total_gp held at that point is
                       // rounded the same way and returned.
                       return decimal.Parse(_total_gp.ToString("#.00"));
                   }
               }
               // The assigned value is discarded. Reading GrossProfit always recomputes from
               // prices and discount, so assigning never changes what is read back.
               set 
               {
                   //bypass setting  GrossProfit 
                   //backgroundcalculation 
                   var val = GrossProfit;
                   _grossprofitholder = val;
               }
           }

       }



       /// <summary>
       /// Flat report row. Unlike SalesItemProductInformation, its prices are plain stored values
       /// with no quantity scaling or discount applied.
       /// </summary>
       public class SalesProductReport
       {
           /// <summary>
           /// Holds the name exactly as assigned; only the getter trims, so "  Smith " is stored
           /// with its spaces and read back as "Smith".
           /// </summary>
           private string _customername;
           /// <summary>
           /// Non-blank names are returned with leading and trailing white space removed. Null,
           /// empty or all-white-space names are returned exactly as stored.
           /// </summary>
           public string CustomerName { get { return (!string.IsNullOrWhiteSpace(_customername)) ? _customername.TrimStart().TrimEnd() : _customername;  } set { _customername = value; } }

           /// <summary>
           /// A separate stored figure, not derived from SalePrice or MeasuredQty.
           /// </summary>
           public decimal SalesTotalSalePrice { get; set; }

           public string BranchName { get; set; }
           public DateTime? SaleDate { get; set; }
           /// <summary>
           /// Invoice is an int here but a string in SalesItemProductInformation, so copying
           /// between the two row types needs a conversion.
           /// </summary>
           public int Invoice { get; set; }
           public decimal SalePrice { get; set; }
           public decimal PurchasePrice { get; set; }
           public decimal AmountReceived { get; set; }
           public string ProductDescription { get; set; }
           public bool isAccessorySale { get; set; }
           public string Barcode { get; set; }
           public decimal SalesTax { get; set; }
           public decimal GST { get; set; }
           public string PayType { get; set; }
           public int PayTypeCount{ get; set; }
           /// <summary>
           /// MeasuredQty and Discount are carried as data only and affect no other property here.
           /// </summary>
           public decimal MeasuredQty { get; set; }

           public decimal Discount { get; set; }

      }

       #region Daily reconciliation

       /// <summary>
       /// MasterCode ties the entry to a reconciliation; the same field name appears on the
       /// adjustment and denomination rows.
       /// </summary>
       public class DailyReconciliationCash
       {
           public int DailyRecDetailCode { get; set; }
           public int MasterCode { get; set; }
           public decimal Amount { get; set; }
           public string UserName { get; set; }
       }
       /// <summary>
       /// OriginalAmount and AdjustmentAmount are stored side by side; no resulting amount is kept
       /// in this class. SystemOperation is a plain int.
       /// </summary>
       public class DailyReconciliationCashAdjustment
       {
           public int Code { get; set; }
           public int MasterCode { get; set; }
           public decimal OriginalAmount { get; set; }
           public decimal AdjustmentAmount { get; set; }
           public int SystemOperation { get; set; }
           public string UserName { get; set; }
           public DateTime CreatedDate { get; set; }
       }

        // DailyReconciliation  Summary Entity

       public class DailyReconciliation
       {
           public DailyReconciliationHeader ReconciliationHeader { get; set; }
           /// <summary>
           /// Declared as IList but filled with List instances, so callers can replace them with
           /// any IList implementation, including an array, whose Add throws NotSupportedException.
           /// </summary>
           public IList<DailyReconciliationDetails> ReconciliationDetails { get; set; }
           public IList<DailyReconciliationPayDetails> ReconciliationPayDetails { get; set; }
           public OtherPaymentTotal OtherPayments { get; set; }
           public TotalOutStanding TotalOutStanding { get; set; }
           public ProcessStatus ProcessStatus { get; set; }
           /// <summary>
           /// Every part starts non-null, so callers can fill the lists and totals without null
           /// checks.
           /// </summary>
           public DailyReconciliation()
           {
               ReconciliationHeader = new DailyReconciliationHeader();
               ReconciliationDetails = new List<DailyReconciliationDetails>();
               ReconciliationPayDetails = new List<DailyReconciliationPayDetails>();
               OtherPayments = new OtherPaymentTotal();
               TotalOutStanding = new TotalOutStanding();
               ProcessStatus = new ProcessStatus();
           }
       }



       /// <summary>
       /// One denomination row. The five cash columns are independent stored values; CashBalance is
       /// not worked out from the others here.
       /// </summary>
       public class DailyReconciliationDetails
       {
           public int Code { get; set; }
           public decimal Denomination { get; set; }
           public decimal CashPrevious { get; set; }
           public decimal CashOpen { get; set; }
           public decimal CashClose { get; set; }
           public decimal CashBank { get; set; }
           public decimal CashBalance { get; set; }
           public int MasterCode { get; set; }
           /// <summary>
           /// All cash columns start at zero, so a denomination row that is never counted
           /// contributes nothing to totals. MasterCode is left at its default until assigned.
           /// </summary>
           public DailyReconciliationDetails()
           {
               Code = 0;
               Denomination = 0.00M;
               CashPrevious = 0.00M;
               CashOpen = 0.00M;
               CashClose = 0.00M;
               CashBank = 0.00M;
               CashBalance = 0.00M;
           }

       }

       /// <summary>
       /// PayAmount and ManualPayAmount are separate stored amounts, and IsCash is an int rather
       /// than a bool, so any integer can appear there.
       /// </summary>
       public class DailyReconciliationPayDetails
       {
           public DateTime? ReconcileDate { get; set; }
           public int ReconConcilePayDetailCode { get; set; }
           public string PayType { get; set; }
           public decimal PayAmount { get; set; }
           public decimal ManualPayAmount { get; set; }
           public int IsCash { get; set; }
       }


       // Payment
       public class Payment
       {
           /// <summary>
           /// Invoice is text here. PaidAmount and Fee are nullable while TenderAmount is not, so
           /// an unset tender reads 0 and an unset paid amount reads null.
           /// </summary>
           public int Code { get; set; }
           public string Invoice { get; set; }
           public DateTime? DatePaid { get; set; }
           public decimal? PaidAmount { get; set; }
           public string BranchLocation { get; set; }
           /// <summary>
           /// A byte like PaymentType.SequenceNumber, so values run from 0 to 255.
           /// </summary>
           public byte SequenceNumber { get; set; }
           public int PaymentTypeid { get; set; }
           public string PaymentType { get; set; }
           public short Months { get; set; }
           public decimal? Fee { get; set; }
           public DateTime? ReconciledDate { get; set; }
           public int? PayExtracted { get; set; }
           public string DpsReferenceNumber { get; set; }
           public bool CreditPayment { get; set; }
           public int ReconcileMasterCode { get; set; }
           public string ReferanceNote { get; set; }
           public decimal TenderAmount { get; set; }
           public int PaymentGatewayid { get; set; }
           public string PaymentGatewayReference { get; set; }
           public DateTime? LastUpdated { get; set; }
           public short Tillid { get; set; }
           public string AdjustedInvoice { get; set; }
           public DateTime? CreatedDate { get; set; }          
           public string CredictCardLastDigits { get; set; }
           public string PaymentReceiptText  { get; set; }
           public int PaymentStatus { get; set; }
       }

       /// <summary>
       /// Settings for one payment type, including surcharge and EFTPOS options. BaseRate and
       /// SurchargeRate are nullable and may be absent.
       /// </summary>
       public class PaymentType
       {
           public int PaymentTypeCode { get; set; }
           public string PaymentTypeName { get; set; }
           public bool IsItemCash { get; set; }
           public byte SequenceNumber { get; set; }
           public bool ButtonBigSize { get; set; }
           public bool OnAccount { get; set; }
           public bool DpsActivated { get; set; }
           public string BackgroundColor { get; set; }
           public bool CreditNoteActivated { get; set; }
           public bool ZeroValueActivated { get; set; }
           public bool ReferanceMandatory { get; set; }
           public string PaymentGroup { get; set; }
           public int PayProviderId { get; set; }
           public string EFTPosType { get; set; }
           public decimal? BaseRate { get; set; }
           /// <summary>
           /// SurchargeActive, SurchargeBarcode, SurchargeType and SurchargeRate are set
           /// independently; nothing here requires a rate when the flag is true.
           /// </summary>
           public bool SurchargeActive { get; set; }
           public string SurchargeBarcode { get; set; }
           public string SurchargeType { get; set; }
           public decimal? SurchargeRate { get; set; }
           public bool PrintUsingInternalPinPad { get; set; }
           public bool EFTPRestEnabled { get; set; }
           public string PayProviderUri { get; set; }
           public DateTime? CreatedDate { get; set; }
           public DateTime? Lastupdate { get; set; }
       }

       /// <summary>
       /// ReconciliationDate is non-nullable and reads DateTime.MinValue in a new header, while the
       /// completion timestamp is nullable. EPay is a double, unlike the decimal amounts elsewhere
       /// in the reconciliation.
       /// </summary>
       public class DailyReconciliationHeader
       {
           public int Code { get; set; }
           public string BranchName { get; set; }
           public DateTime ReconciliationDate { get; set; }
           public string Employees { get; set; }
           public string ShiftTimes { get; set; }
           public short ShiftNumber { get; set; }
           public short Till { get; set; }
           public string Slip { get; set; }
           public double EPay { get; set; }
           public string BagTag { get; set; }
           public string Notes { get; set; }
           public string Signed { get; set; }
           public string Banked { get; set; }
           public string HowNote { get; set; }
           public bool ShiftStatus { get; set; }
           public string CreatedBy { get; set; }
           /// <summary>
           /// An int rather than a bool, so it can hold values other than 0 and 1.
           /// </summary>
           public int DailyreconciliationCompleted { get; set; }
           public string EndNotes { get; set; }
           public DateTime? DailyreconciliationCompletedTimestamp { get; set; }
       }

       public class OtherPaymentTotal
       {
           public decimal TotalSalePrice { get; set; }
           /// <summary>
           /// Starts at zero so the total can be added to directly.
           /// </summary>
           public OtherPaymentTotal()
           {
               TotalSalePrice = 0.00M;
           }
       }

       /// <summary>
       /// Only the two totals are kept; no difference between them is stored.
       /// </summary>
       public class TotalOutStanding
       {
           public decimal TotalSalePrice { get; set; }
           public decimal TotalPayAmount { get; set; }
           /// <summary>
           /// Both totals start at zero so they can be added to directly.
           /// </summary>
           public TotalOutStanding()
           {
               TotalPayAmount = 0.00M;
               TotalSalePrice = 0.00M;
           }
       }

       public class ProcessStatus
       {
           public bool ProcessFlag { get; set; }
           /// <summary>
           /// Sets the flag to false, the same value a bool field gets by default.
           /// </summary>
           public ProcessStatus()
           {
               ProcessFlag = false;
           }
       }
       #endregion

       /// <summary>
       /// Counts only; no amounts are kept per representative.
       /// </summary>
       public class SalesRepresentativeSalesSummary
       {
           public string RepresentativeName { get; set; }
           public int TotalSalesCount { get; set; }
           public int CurrentSales { get; set; }

       }

       /// <summary>
       /// Sales headers, lines, sublines and payments gathered together for one sync pass.
       /// </summary>
       public class SalesDataInformationSync
       {
           /// <summary>
           /// The four lists are independent; nothing here matches details, sublines or payments to
           /// their headers.
           /// </summary>
           public List<Sales.Entity.SalesControlEntity> salesheaderlist { get; set; }
           public List<Sales.Entity.SaleDetailsEntity> salesdetailslist { get; set; }
           public List<Sales.Entity.SalesSublineEntity> salessublineitemlist { get; set; }
           public List<Sales.Entity.SalePay> salepay { get; set; }
           /// <summary>
           /// All four lists start empty rather than null, so an instance with nothing to send
           /// still serialises and iterates cleanly.
           /// </summary>
           public SalesDataInformationSync()
           {
               salesheaderlist = new List<SalesControlEntity>();
               salesdetailslist = new List<SaleDetailsEntity>();
               salessublineitemlist = new List<SalesSublineEntity>();
               salepay = new List<SalePay>();
           }
       }

       /// <summary>
       /// All six fields are strings, including BranchCode.
       /// </summary>
       public class UserLogActivity
       {
           public string Action { get; set; }

           public string ScreenName { get; set; }

           public string Details { get; set; }

           public string Reason { get; set; }

           public string BranchCode { get; set; }

           public string UserName { get; set; }

       }

       /// <summary>
       /// Details returned by a payment device for one transaction.
       /// </summary>
       public class PaymentDeviceDetails
			{
				/// <summary>
				/// Every field is a string, so codes and identifiers are kept exactly as received,
				/// leading zeros included.
				/// </summary>
				public string AuthorisationCode { get;set;}
				public string CardType { get;set;}
				public string IssuerActionCode{ get;set;}
				public string ReceivedRegistrationNumber { get;set;}
				public string TransactionReference { get;set;}
				public string MerchantIdentificationNumber { get;set;}
				public string TerminalIdentificationNumber { get;set;}
				public string ProductName { get; set; }
				public string CustomerData { get; set; }
                public string ProductVendor { get; set; }
                public string ProductVersion { get; set; }
                public string Action { get; set; }
			}

       /// <summary>
       /// Parallels UserLogActivity under different names (PerformedAction for Action, Screen for
       /// ScreenName, BranchNumber for BranchCode) and adds RecordId and EntryDateTime, so mapping
       /// between the two is done field by field.
       /// </summary>
       public class LogFileDataView
       {
           public int RecordId { get; set; }
           public DateTime EntryDateTime { get; set; }
           public string UserName { get; set; }
           public string PerformedAction { get; set; }
           public string Screen { get; set; }
           public string Details { get; set; }
           public string BranchNumber { get; set; }
           public string Reason { get; set; }
       }

        #region PaybankingSummary

       public class PayBankingSummary
       {
           /// <summary>
           /// BranchName starts empty and PayItems as an empty list, so a branch with no payments
           /// still has usable values.
           /// </summary>
           public PayBankingSummary()
           {
               BranchName = string.Empty;
               PayItems = new List<PayBankingSummaryItems>();
           }
           public string BranchName { get; set; }
           public List<PayBankingSummaryItems> PayItems { get; set; }
       }

       /// <summary>
       /// TotalPayAmount per pay type is stored, not summed here, and nothing stops two items with
       /// the same PayType in one list.
       /// </summary>
       public class PayBankingSummaryItems
       {
           public string PayType { get; set; }
           public decimal TotalPayAmount { get; set; }
       }

       #endregion

        #region Maintenance 
       public class ScreenSecurityData
       {
           public int ScreenID { get; set; }
           public string ScreenFrom { get; set; }
           public int ScreenFunction { get; set; }
           public string ScreenDescription { get; set; }
           public string ScreenParentPage { get; set; }
           public int ScreenParentFunction { get; set; }
           public string ScreenSectionNumber { get; set; }
           public DateTime? CreatedDate { get; set; }
           public string ScreenResource { get; set; }
           public string LoginCode { get; set; }
           public string IndustryCode { get; set; }
           /// <summary>
           /// A nullable bool, so null must be handled apart from false.
           /// </summary>
           public bool? ScreenDisableDisplay { get; set; }
           public int ScreenAliasFunc { get; set; }
           public string ScreenAliasPage { get; set; }
       }
       #endregion

        #region ExtraGroupItem
       /// <summary>
       /// ItemSalePrice and GST are non-nullable decimals that read 0 when unset, and
       /// ImageAvailable reads false.
       /// </summary>
       public class ProductExtraGroupItemInformation
       {
           public int GroupCode { get; set; }
           public int ItemCode { get; set; }
           public string ItemBarcode { get; set; }
           public string Itemname { get; set; }
           public string GroupName { get; set; }
           public string ItemDescription { get; set; }
           public decimal ItemSalePrice { get; set; }
           public decimal GST { get; set; }
           public bool ImageAvailable { get; set; }

       }
       #endregion

       /// <summary>
       /// Date range and report area that select what the sales performance report covers.
       /// </summary>
       public class SalesPerformaceSearchCriteria
       {
           /// <summary>
           /// StartDate and EndDate are non-nullable, so a criteria object with neither set spans
           /// DateTime.MinValue to DateTime.MinValue.
           /// </summary>
           public DateTime StartDate { get; set; }
           public DateTime EndDate { get; set; }
           public Tool.GlobalEnumeration.SalesPerformanceArea ReportArea { get; set; }
       }

       #region"Sales Performance Report"

        /// <summary>
        /// Flat row used to build the sales performance report. PAIDDATE, ActiveDate and
        /// ContractEnds are held as text here, while the matching invoice line fields are nullable
        /// dates.
        /// </summary>
        public class SalesBasicData
        {
            public string Invoice { get; set; }

            public decimal GST { get; set; }

            public decimal SalesTax { get; set; }

            public decimal SalePrice { get; set; }

            public string PlanType { get; set; }

            public byte ContractPeriod { get; set; }

            public string ConnectRef { get; set; }

            public string AccSerial { get; set; }

            public string MOB { get; set; }

            public string Notes { get; set; }

            /// <summary>
            /// COMMISSION and REBATE differ only in case from Commission and Rebate on
            /// InvoiceLineDetails, so copying by property name needs a case-insensitive match or
            /// explicit mapping.
            /// </summary>
            public decimal COMMISSION { get; set; }

            public decimal REBATE { get; set; }

            public string PlanCat { get; set; }

            public string PAIDDATE { get; set; }

            public decimal Bonus1 { get; set; }

            public decimal Bonus2 { get; set; }

            public string ActiveDate { get; set; }

            public string ContractEnds { get; set; }

            public int? ProdRfndStkId { get; set; }

            public int? RfndInvoice { get; set; }

            public decimal ListedPrice { get; set; }

            public decimal AMT_REC { get; set; }

            public decimal PurchPrice { get; set; }

            public decimal REPCOMMAMT { get; set; }

            public decimal RepPayAmt { get; set; }

            public string AccDesc { get; set; }

            public string PhoneType { get; set; }

            public string Color { get; set; }

            public string AccBarcode { get; set; }

            public string IMEI { get; set; }

            public string SIM { get; set; }

            public bool AccSale { get; set; }

            public decimal AddDedAmt1 { get; set; }

            public string AddDedDesc1 { get; set; }

            public bool AddDedRev1 { get; set; }

            public decimal AddDedAmt2 { get; set; }

            public string AddDedDesc2 { get; set; }

            public bool AddDedRev2 { get; set; }

            public decimal AddDedAmt3 { get; set; }

            public string AddDedDesc3 { get; set; }

            public bool AddDedRev3 { get; set; }

            /// <summary>
            /// The only true date field here, nullable like SalesheaderLine.SaleDate.
            /// </summary>
            public DateTime? SaleDate { get; set; }

        }


        /// <summary>
        /// GrossProfit and RepCommisionAmount are double while the money fields are decimal, so
        /// convert explicitly when combining them.
        /// </summary>
        public class SalesPerformanceData
        {
            public string Category { get; set; }

            /// <summary>
            /// An int, unlike the decimal MeasuredQty on sales rows, so fractional quantities
            /// cannot be held.
            /// </summary>
            public int Quantity { get; set; }

            public decimal SalesPrice { get; set; }

            public decimal PurchasePrice { get; set; }

            public decimal AdditionDeductionAmount { get; set; }

            public decimal SaleRevenue { get; set; }

            public double GrossProfit { get; set; }

            public double RepCommisionAmount { get; set; }

        }

       #endregion
          
       #region"Super User Employee"
       public class ApplicationSuperUser
       {
           public int Code { get; set; }

           public string UserName { get; set; }
           public string Password { get; set; }

           public string UserType { get; set; }

           public bool IsUserActive { get; set; }

           /// <summary>
           /// A Guid kept apart from the int Code; it reads Guid.Empty until assigned.
           /// </summary>
           public Guid UserID { get; set; }
       }
       #endregion

       #region "DocketPrintingConfigurationCollection"

       /// <summary>
       /// Pairs one docket printer's settings with its category settings.
       /// </summary>
       public class DocketPrintingConfigurationCollection
       {
           /// <summary>
           /// Each property name repeats its type's name; both are null until assigned.
           /// </summary>
           public ValsaVex.Maintenance.Entity.DocketPrinterConfiguration DocketPrinterConfiguration { get; set; }
           public List<ValsaVex.Maintenance.Entity.DocketPrinterCategoryConfiguration> DocketPrinterCategoryConfiguration { get; set; }
       }

       #endregion
       public class PasswordResetRequestData
       {
           /// <summary>
           /// The constructor sets only the text fields, Id and the two flags. ValidationKey,
           /// RequestDt and UserActionDt keep their type defaults until assigned.
           /// </summary>
           public PasswordResetRequestData()
           {
               Id = 0;
               LoginCode = string.Empty;
               UserName = string.Empty;
               Email = string.Empty;
               IsPending = false;
               HasExpired = false;
           }
           public int Id { get; set; }
           public string LoginCode { get; set; }
           public string UserName { get; set; }
           public string Email { get; set; }
           public Guid ValidationKey { get; set; }
           /// <summary>
           /// RequestDt is non-nullable and reads DateTime.MinValue until set, while UserActionDt
           /// is nullable, so null is distinct from any date.
           /// </summary>
           public DateTime RequestDt { get; set; }
           public DateTime? UserActionDt { get; set; }
           /// <summary>
           /// IsPending and HasExpired are independent flags; nothing here stops both being true at
           /// once.
           /// </summary>
           public bool IsPending { get; set; }
           public bool HasExpired { get; set; }
       }

       public class AreaToSync
       {
           /// <summary>
           /// Holds only a name.
           /// </summary>
           public string AreaName { get; set; }
       }
    }
}
