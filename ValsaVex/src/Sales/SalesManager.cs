/*
 * Business-layer facade for sales invoices, refunds, payments, tills, denominations and
 * epay/gift-card lines, built on a single SalesDataManager. Most public methods validate a key and
 * pass straight through to that data manager. A few assemble results themselves: grouping sale
 * rows into invoice lines, joining header, detail and payment rows into Invoice objects, and
 * totalling sales per month. Customer-relation and product managers are created lazily and share
 * the data manager's client context on first access, so their queries use the same context as the
 * sales queries.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Linq;
using ValsaVex;
using ValsaVex.CardFile;
using ValsaVex.Inventory;
using ValsaVex.Publicmodels;
using Ionic.Zip;
using ValsaVex.Security;
using System.Globalization;
using System.IO;
using System.Data.SqlTypes;
using ValsaVex.Sales.Data;
using ValsaVex.Sales.Entity;
using SaleControl = ValsaVex.Sales.Data.SaleControl;
using SalePay = ValsaVex.Sales.Data.SalePay;
using ValsaVex.Maintenance;
using ValsaVex.Maintenance.Data;

using ValsaVex.Inventory.Data;

using SalesRepresentativeSalesSummary = ValsaVex.Publicmodels.PublicModelInformation.SalesRepresentativeSalesSummary;
using SalesRefundCancelItems = ValsaVex.Publicmodels.PublicModelInformation.SalesRefundCancelItems;
using SalesDataInformationSync = ValsaVex.Publicmodels.PublicModelInformation.SalesDataInformationSync;

#endregion

namespace ValsaVex.Sales
{
    /// <summary>
    ///     Sales related database operations processor
    /// </summary>
    public partial class SalesManager : BusinessManager
    {
        #region Private Fields

        /// <summary>
        /// Data-access object behind nearly every method here; each Init method creates it before
        /// anything reads its ClientContext.
        /// </summary>
        private SalesDataManager dataManager;
        /// <summary>
        /// Lazy so the customer-relation manager is built only if the CustomerRelationManager
        /// property is read; that property also hands it the shared client context.
        /// </summary>
        private Lazy<ValsaVex.CardFile.CustomerRelationManager> customerRelationManager;
        /// <summary>
        /// Lazy product manager that only the ProductManager property reads; the epay checks in
        /// this class build their own ProductManager instead of using it.
        /// </summary>
        private Lazy<ValsaVex.Inventory.ProductManager> productManager;
        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the SalesManager class.
        /// </summary>
        public SalesManager()
        {
            // With no user, the data manager and both lazy managers are built with null user and
            // screen name.
            InitManagers();
        }

        /// <summary>
        /// The user name, branch, screen and super-user ids go to the base class and the data
        /// manager; the super-user id goes only to the data manager.
        /// </summary>
        public SalesManager(string username, string branchcode = "", string screenname = "",string superuserid="")
            : base(username, branchcode, screenname)
        {
            // Uses the four-argument overload, which passes all four values to the
            // SalesDataManager constructor.
            InitManagersWithUserName(username, branchcode, screenname, superuserid);
        }

        public SalesManager(User user) : base(user)
        {
            InitManagers(user);
        }

        /// <summary>
        ///     Initializes a new instance of the SalesManager class.
        /// </summary>
        /// <param name="user">current user</param>
        public SalesManager(User user, string screenName) : base(user, screenName)
        {
            InitManagers(user, screenName);
        }

        /// <summary>
        ///     Initializes a new instance of the SalesManager class.
        /// </summary>
        /// <param name="user"></param>
        private void InitManagers(User user = null, string screenName = null)
        {
            // Must run before ShareClientContext, which reads dataManager.ClientContext; reversing
            // the two lines would dereference a null field.
            dataManager = new SalesDataManager();
            this.ShareClientContext(dataManager.ClientContext);
            // Only the factories are stored here; the instances are created and given the shared
            // context when the properties below are first read.
            this.customerRelationManager = CreateLazyInstance<ValsaVex.CardFile.CustomerRelationManager>(user, screenName);
            this.productManager = CreateLazyInstance<ValsaVex.Inventory.ProductManager>(user, screenName);
        }
        private void InitManagersWithUserName(string username = "", string branchcode = "", string screenName = "",string superuserid="")
        {
            // The user details reach only the data manager; the lazy managers below get a null
            // user and just the screen name.
            dataManager = new SalesDataManager(username,branchcode,screenName,superuserid);
            this.ShareClientContext(dataManager.ClientContext);
            this.customerRelationManager = CreateLazyInstance<ValsaVex.CardFile.CustomerRelationManager>(null, screenName);
            this.productManager = CreateLazyInstance<ValsaVex.Inventory.ProductManager>(null, screenName);
        }

        /// <summary>
        /// Builds the data manager from the user name alone; the lazy managers again receive a null
        /// user.
        /// </summary>
        private void InitManagersWithUserName(string user = "", string screenName = null)
        {
            dataManager = new SalesDataManager(user);
            this.ShareClientContext(dataManager.ClientContext);
            this.customerRelationManager = CreateLazyInstance<ValsaVex.CardFile.CustomerRelationManager>(null, screenName);
            this.productManager = CreateLazyInstance<ValsaVex.Inventory.ProductManager>(null, screenName);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Returns the one cached CustomerRelationManager, joined to the sales client context.
        /// </summary>
        public ValsaVex.CardFile.CustomerRelationManager CustomerRelationManager
        {
            get
            {
                // IsValueCreated is false only before the first read, so the context is shared
                // once. Reading Value inside the branch constructs the instance and shares the
                // context in the same step.
                if (!this.customerRelationManager.IsValueCreated)
                {
                    this.customerRelationManager.Value.ShareClientContext(dataManager.ClientContext);
                }
                return this.customerRelationManager.Value;
            }
        }

        /// <summary>
        /// Same lazy pattern as CustomerRelationManager, for the shared ProductManager instance.
        /// </summary>
        public ValsaVex.Inventory.ProductManager ProductManager
        {
            get
            {
                // Without this one-time share, the product manager would query through its own
                // context, apart from the sales data manager's context.
                if (!this.productManager.IsValueCreated)
                {
                    this.productManager.Value.ShareClientContext(dataManager.ClientContext);
                }
                return this.productManager.Value;
            }
        }

        #endregion

        #region public methods

        #region Card File

        #endregion

        #region compatible methods

        /// <summary>
        /// Reports whether the invoice has a refund. An invoice number of 0 throws
        /// ArgumentNullException; negative numbers go to the data manager unchecked.
        /// </summary>
        public bool ContainsRefund(int invoiceNo)
        {
            if (invoiceNo == 0)
            {
                throw new ArgumentNullException("invoiceNo");
            }

            return this.dataManager.ContainsRefund(invoiceNo);
        }

        /// <summary>
        /// Maps each active sale status id to its description. If the data manager returns null,
        /// the result is an empty dictionary.
        /// </summary>
        public Dictionary<int, string> GetAllSaleStatus()
        {
            var saleStatusList = this.dataManager.GetActiveSaleStatus();

            var retVal = new Dictionary<int, string>();

            if (saleStatusList == null)
            {
                return retVal;
            }

            foreach (var saleStatus in saleStatusList)
            {
                // Dictionary.Add throws ArgumentException if two active statuses share an Id.
                retVal.Add(saleStatus.Id, saleStatus.StatusDescrip);
            }

            return retVal;
        }

        public List<string> GetAllSalesRepNames()
        {
            return dataManager.GetDistinctSalesRepNames();
        }


        public bool GetSalesrepresentativeByNameInSalesAndRepresentativeStore(string representativeName)
        {
            return dataManager.GetSalesrepresentativeByName(representativeName);
        }


        /// <summary>
        /// Combines two separate counts for one representative: the total for the branch and date,
        /// and the count for the current date.
        /// </summary>
        public SalesRepresentativeSalesSummary GetSalesSummaryForRepresentative(string salesrepresentativename, string branchname, DateTime requestdate)
        {
            var saleCount = this.GetSalesCountForSalesRepresentativeWithBranchRequest(salesrepresentativename, branchname, requestdate);

            var salesCountForCurrentDate = this.GetSalesCountForSalesRepresentativeWithCurrentDate(salesrepresentativename, branchname, requestdate);

            // Trim runs after both count queries, so a null name throws NullReferenceException
            // only once those queries have run.
            return new SalesRepresentativeSalesSummary()
            {
                RepresentativeName = salesrepresentativename.Trim(),
                CurrentSales = salesCountForCurrentDate,
                TotalSalesCount = saleCount
            };
        }

        public int GetSalesCountForSalesRepresentativeWithBranchRequest(string salesrepresentative, string branchname, DateTime requestdate)
        {
            return dataManager.GetSalesBySalesRepresentativeAndBranchAndGivenDate(salesrepresentative, branchname,
                                                                                  requestdate);
        }

        public int GetSalesCountForSalesRepresentativeWithCurrentDate(string salesrepresentative, string branchname, DateTime requesteddate)
        {
            return dataManager.GetSaleCountForSalesRepresentativeForCurrentDate(salesrepresentative, branchname, requesteddate);
        }

        /// <summary>
        /// Returns only the denomination values, largest first; for example, stored values 5, 50
        /// and 20 come back as 50, 20, 5.
        /// </summary>
        public List<double> GetDenominations()
        {
            return this.dataManager
                .GetAllDenominations()
                .OrderByDescending(d => d.Denomination)
                .Select(d => d.Denomination)
                .ToList();
        }

        /// <summary>
        /// Returns the epay-integrated lines of one invoice, merging identical sale rows into one
        /// line with a quantity. Invoice number 0 throws ArgumentNullException.
        /// </summary>
        public List<InvoiceDetail> GetEpaySalesByInvoiceNo(int number)
        {
            if (number == 0)
            {
                throw new ArgumentNullException("number");
            }
            // A separate ProductManager instance, not the lazily shared one exposed by the
            // ProductManager property.
            ProductManager pManager = new ProductManager();
            // Each sale row counts as one unit. Three rows with the same barcode, description and
            // price 10.00 become one line with Quantity 3. The same barcode at two different
            // prices stays as two lines.
            var saleDetails = this.dataManager.GetSaleDetailsByInvoice(number)
               .GroupBy(d => new { d.AccBarcode, d.AccDesc, d.SalePrice })
               .Select(g => new InvoiceDetail
               {
                   Item = new ProductStock()
                   {
                       Product = new ValsaVex.Inventory.Product()
                       {
                           Code = g.Key.AccBarcode,
                           Name = g.Key.AccDesc
                       }
                   },
                   UnitPrice = g.Key.SalePrice,
                   Quantity = g.Count()
               }).ToList();

            // With no rows, the empty list is returned without building a product manager query.
            if (saleDetails.Count == 0)
                return saleDetails;

            List<InvoiceDetail> lstInvoiceDetails = new List<InvoiceDetail>();

            foreach (InvoiceDetail iDetail in saleDetails)
            {
                var prodCode = ((ProductStock)iDetail.Item).Product.Code;

                // Each distinct line triggers its own IsEpayIntegrated lookup, and only lines that
                // pass are kept.
                if (pManager.IsEpayIntegrated(prodCode))
                {
                    lstInvoiceDetails.Add(iDetail);
                }                
            }

            return lstInvoiceDetails;
        }

        public IList<RefMbReconcile> ListOfDenomination()
        {
            return this.dataManager.ListofDenominationForDisplay();
        }



        /// <summary>
        /// The delete, create, edit and validate members from here down pass their arguments to the
        /// same-named data-manager methods with no checks of their own; results and failures come
        /// from the data layer.
        /// </summary>
        public bool DeleteInvoicecompletelyByInvoicenumberV2(int InvoiceNumber)
        {
            return this.dataManager.DeleteInvoicecompletelyByInvoicenumberV2(InvoiceNumber);
        }

        public bool DeleteInvoicecompletelyByInvoicenumber(int invoicenumber)
        {
            return this.dataManager.DeleteInvoicecompletelyByInvoicenumber(invoicenumber);
        }

        public string CreateSalesInvoiceWithItems(SalesControlEntity salesinformation)
        {
            return this.dataManager.CreateSalesDetailsWithList(salesinformation);
        }

        public string CreateSalesInvoiceWithItemsV2(SalesControlEntity salesinformation)
        {
            return this.dataManager.CreateSalesDetailsWithListV2(salesinformation);
        }


        public string CreateRefundInvoiceWithItemsV2(SalesControlEntity refundinvoicedetails)
        {
            return this.dataManager.CreateRefundInvoiceWithItemListV2(refundinvoicedetails);
        }

        public string CreateRefundInvoiceWithItems(SalesControlEntity refundinvoicedetails)
        {
            return this.dataManager.CreateRefundInvoiceWithItemList(refundinvoicedetails);
        }



        public bool DeleteInvoiceByInvoiceNumberandSaleLineCode(int invoicenumber, int salelinecode)
        {
            return this.dataManager.DeleteInvoiceByInvoiceNumberandSaleLineCode(invoicenumber, salelinecode);
        }

        public bool DeleteInvoiceByInvoiceNumberandSaleLineCodeV2(int invoicenumber, int salelinecode)
        {
            return this.dataManager.DeleteInvoiceByInvoiceNumberandSaleLineCodeV2(invoicenumber, salelinecode);
        }


        public bool DeleteInvoiceHeaderByInvoiceNumber(int invoicenumber)
        {
            return this.dataManager.DeleteInvoiceHeaderByInvoiceNumber(invoicenumber);
        }


        public bool CanceleRefundItemList(SalesRefundCancelItems salecancelItemList)
        {
            return this.dataManager.CanceleRefundItemList(salecancelItemList);
        }


        public bool VoidSaleItemList(SalesRefundCancelItems salevoidItemlist)
        {
            return this.dataManager.VoidSaleItemList(salevoidItemlist);
        }


        public bool ValidateSalesItemCodeList(List<int> salesItemCodeList)
        {
            return this.dataManager.ValidateSalesEntryBySalesEntryCode(salesItemCodeList);
        }

        public bool UpdateSalesEntryForDocketPrinting(List<int> salesItemCodeList, bool docketprint)
        {
            return this.dataManager.UpdateSalesEntryDetailsForDocketPrinting(salesItemCodeList,docketprint);
        }

        /// <summary>
        /// Returns the integer produced by the data manager for the new line item.
        /// </summary>
        public int AddSaleInvoiceLineItem(SalesControlEntity salesheaderdetails)
        {
            return this.dataManager.AddSaleInvoiceLineItem(salesheaderdetails);
        }


        public int AddSaleInvoiceLineItemV2(SalesControlEntity saleheaderdetails)
        {
            return this.dataManager.AddSaleInvoiceLineItemV2(saleheaderdetails);
        }

        public string EditOnlySalesHeaderInformation(SalesControlEntity salesheaderentry)
        {
            return this.dataManager.EditOnlySalesHeaderInformation(salesheaderentry);
        }


        public string EditSalesLineItemSingle(SalesControlEntity saledetailentry)
        {
            return this.dataManager.EditOnlySalesSingleLineItem(saledetailentry);
        }


        public string EditSalesLineItemSingleV2(SalesControlEntity saledetailentry)
        {
            return this.dataManager.EditOnlySalesSingleLineItemV2(saledetailentry);
        }


        public bool ValidateSalesSubEntryByCodeList(List<int> subentryCodeList)
        {
            return this.dataManager.ValidateSalesSubEntryByCodeList(subentryCodeList);
        }

        public bool ValidateSalesSubEntryBySaleDetailCodeList(List<int> saledetailCodeList)
        {
            return this.dataManager.ValidateSalesSubEntryBySaleDetailCodeList(saledetailCodeList);
        }

       
        public SalesControlEntity GetInvoiceDetailsByInvoiceNumberV2(string invoicenumber)
        {
            return this.dataManager.GetInvoiceDetailsByInvoiceNumberV2(invoicenumber);
        }

        public SalesControlEntity GetInvoiceDetailsByInvoiceNumber(string invoicenumber)
        {
            return this.dataManager.GetInvoiceDetailsByInvoiceNumber(invoicenumber);
        }



        public SalesControlEntity GetInvoiceByInvoiceNumberAndLineCode(string invoicenumber, int salelineitemcode)
        {
            return this.dataManager.GetInvoiceByInvoiceNumberAndLineCode(invoicenumber, salelineitemcode);
        }

        public SalesControlEntity GetInvoiceByInvoiceNumberAndLineCodeV2(string invoicenumber, int salelineitemcode)
        {
            return this.dataManager.GetInvoiceByInvoiceNumberAndLineCodeV2(invoicenumber, salelineitemcode);
        }

        public bool CheckInvoiceForLineItemsByInvoiceNumber(int invoicenumber)
        {
            return this.dataManager.CheckInvoiceForLineItemsByInvoiceNumber(invoicenumber);
        }

        /// <summary>
        /// Turns the int into a string and reuses the same header query as the string overload
        /// below.
        /// </summary>
        public SalesControlEntity GetInvoiceHeaderOnlyByInvoiceNumberV2(int InvoiceNumber)
        {
            return this.dataManager.GetInvoiceHeaderDataonlyByInvoicenumber(InvoiceNumber.ToString());
        }

        public SalesControlEntity GetInvoiceHeaderOnlyByInvoiceNumber(string invoicenumber)
        {
            return this.dataManager.GetInvoiceHeaderDataonlyByInvoicenumber(invoicenumber);
        }


        public bool CheckIfCustomerHasSalesHistoryByCustomerCode(int customernumber)
        {
            return this.dataManager.CheckIfCustomerHasSalesHistoryByCustomerCode(customernumber);
        }

        public bool CheckForSalesExistsByBranchCode(string branchcode)
        {
            return this.dataManager.CheckForSalesExistsByBranchCode(branchcode);
        }

        /// <summary>
        /// With the default empty branch code, the branch filter is left to the data manager's
        /// handling of an empty code.
        /// </summary>
        public IList<SalesControlEntity> GetSalesBySalesDateRange(DateTime? startdate, DateTime? enddate, string branchcode = "")
        {
            return this.dataManager.GetSalesInformationByDateRange(startdate, enddate, branchcode);
        }


        public SalesControlEntity GetSalesBySalesInvoiceNumber(string invoicenumber)
        {
            return this.dataManager.GetSalesWithPaymentBySalesInvoiceNumber(invoicenumber);
        }

        public SalesControlEntity GetSaleByRefundDetailCode(int refunddetailcode)
        {
            return this.dataManager.GetSaleByRefundDetailCode(refunddetailcode);
        }

        public SalesControlEntity GetSaleOriginalInvoiceByRefundInvoiceCode(int refunddetailcode)
        {
            return this.dataManager.GetSaleOriginalInvoiceByRefundInvoiceCode(refunddetailcode);
        }

        public IList<SalesControlEntity> GetSalesDatePeriodLarge(DateTime? startdate, DateTime? enddate)
        {
            return this.dataManager.GetSalesDatePeriodLarge(startdate, enddate);
        }

        /// <summary>
        /// The local-time and UTC variants call separate data-manager queries for data sync.
        /// </summary>
        public SalesDataInformationSync GetSalesdataLastModified(DateTime lastmodifieddate)
        {
            return this.dataManager.GetSalesInformationByDateRangeForDataSync(lastmodifieddate);
        }

        public SalesDataInformationSync GetSalesdataLastModifiedUTC(DateTimeOffset lastmodifieddateutc)
        {
            return this.dataManager.GetSalesInformationByDateRangeForDataSyncUTC(lastmodifieddateutc);
        }

        public SaleControl CreateSaleInvoiceForCollection(SaleControl saleinvoicecollection)
        {
            return this.dataManager.CreateSalesInvoices(saleinvoicecollection);
        }

        /// <summary>
        /// The short branch code and the quantity are passed unchanged to the stock count lookup.
        /// </summary>
        public IList<Stocks> getProductInformationByStoreLocation(string barcode, short branchcode, int qty)
        {
            return this.dataManager.getProductInformationCountByBranchCode(barcode, branchcode, qty);
        }
        /// <summary>
        /// Finds the epay transaction id linked to a sale detail for refunds. A non-positive id
        /// throws; a missing purchase-invoice-detail link gives an empty string, not an exception.
        /// </summary>
        public string GetEpayTransactionIdForRefund(int id)
        {
            if (id <= 0)
            {
                throw new ArgumentNullException("id");
            }

            var pInvoiceDetailId = this.dataManager.GetPurchaseInvoiceDetailId(id);
            if (pInvoiceDetailId <= 0)
            {
                return string.Empty;
            }

            return this.dataManager.GetEpayTransactionId(pInvoiceDetailId);
        }

        /// <summary>
        /// A refund invoice number of 0 means no match, and then an empty array is returned without
        /// querying transaction ids.
        /// </summary>
        public string[] GetEpayTransactionIdsForRefund(int invoiceNo, string productCode)
        {
            var p = this.dataManager.FindRefundInvoiceNo(invoiceNo, productCode);
            if (p == 0)
            {
                return new string[0];
            }
            return this.dataManager.GetEpayTransactionIds(p, productCode);
        }

        /// <summary>
        /// Builds Invoice objects from raw header, detail and optional payment rows, then attaches
        /// each detail and payment to its header by invoice number.
        /// </summary>
        internal IList<Invoice> BuildInvoicesFromData(IList<SaleControl> saleControlData, IList<SaleDetails> saleDetailData, IList<SalePay> salePayData = null)
        {
            // to invoices
            IList<Invoice> saleInvoiceData = saleControlData.ToInvoices();
            // index by number
            var indexedInvoices = saleInvoiceData.ToDictionary(
                d => d.Number,
                d => d);

            var count = saleDetailData.Count;
            for (var i = 0; i < count; i++)
            {
                var dataItem = saleDetailData[i];
                // Keys are matched as text. A detail with Invoice 1024 is looked up as "1024", so
                // Number must be in that exact form for the detail to attach.
                var invoiceNumber = Convert.ToString(dataItem.Invoice);

                // Details whose invoice has no header in saleControlData are dropped silently.
                if (!indexedInvoices.ContainsKey(invoiceNumber))
                {
                    continue;
                }

                var invoice = indexedInvoices[invoiceNumber];
                if (invoice != null)
                {
                    var invoiceDetail = dataItem.ToInvoiceDetail();
                    invoice.Details.Add(invoiceDetail);
                }
            }

            // With null or empty payment rows, the invoices are returned with details only and the
            // PayType query is skipped.
            if (!(salePayData != null && salePayData.Count > 0))
            {
                return saleInvoiceData;
            }
            // 3. Build payments
            var paymentTypeDescriptions = salePayData.Select(SalePaySelector.GetName().Compile()).Distinct().ToList();
            var paymentTypeDescriptionFromPayType = dataManager.ClientContext.PayType
                                .Where(PayTypesPredicate.NamesAre(paymentTypeDescriptions))
                                .ToList();

            count = salePayData.Count;
            for (var i = 0; i < count; i++)
            {
                var dataItem = salePayData[i];
                var invoiceNumber = Convert.ToString(dataItem.Invoice);

                if (!indexedInvoices.ContainsKey(invoiceNumber))
                {
                    continue;
                }

                var invoice = indexedInvoices[invoiceNumber];
                if (invoice != null)
                {
                    // Every payment is converted against the same preloaded PayType list;
                    // unmatched invoice numbers are skipped as for details.
                    var payment = dataItem.ToPayment(paymentTypeDescriptionFromPayType);
                    invoice.Payments.Add(payment);
                }
            }

            return saleInvoiceData;
        }
        /// <summary>
        /// Loads one sale detail row as an InvoiceDetail. Id 0 throws, and a missing row gives
        /// null.
        /// </summary>
        protected InvoiceDetail GetInvoiceDetail(int id)
        {
            if (id == 0)
            {
                throw new ArgumentNullException("id");
            }

            var saleDetails = dataManager.GetSaleDetail(id);
            if (saleDetails == null)
            {
                return null;
            }

            return SaleDetailsSelector.CreateInvoiceDetail(saleDetails);
        }

        /// <summary>
        /// Returns every line of an invoice, one InvoiceDetail per sale row. A null or empty result
        /// becomes an empty list, and invoice 0 throws.
        /// </summary>
        public List<InvoiceDetail> GetInvoiceDetails(int number, bool isEpay = false)
        {
            if (number == 0)
            {
                throw new ArgumentNullException("number");
            }

            List<SaleDetails> saleList = dataManager.GetSaleDetails(number, isEpay);
            if ( saleList.IsNullOrEmpty())
            {
                return new List<InvoiceDetail>();
            }

            return saleList.Select(SaleDetailsSelector.CreateInvoiceDetail).ToList();
        }

        /// <summary>
        /// Returns the till id and name that took a given payment of an invoice, or (0, "") when no
        /// matching payment row exists.
        /// </summary>
        public KeyValuePair<short, string> GetPaymentTill(int invoice, int paymentNo)
        {
            invoice.ThrowIfEmpty<ArgumentException>(
                string.Format("invalid invoice '{0}'", invoice));

            paymentNo.ThrowIfEmpty<ArgumentException>(
                string.Format("invalid paymentNo '{0}'", paymentNo));

            var defaultValueForTill = new KeyValuePair<short, string>(0, string.Empty);

            // Convert.ToByte throws OverflowException for payment numbers outside 0–255.
            var salePayData = dataManager.GetTillBySalePayInvoiceAndSeqNo(invoice, Convert.ToByte(paymentNo));
            if (salePayData == null)
            {
                return defaultValueForTill;
            }

            return new KeyValuePair<short, string>(salePayData.Id, salePayData.Name);
        }

        /// <summary>
        /// Same lookup as GetPaymentTill, but returns only the id, with 0 when there is none.
        /// </summary>
        public int GetPaymentTillId(int invoice, int paymentNo)
        {
            invoice.ThrowIfEmpty<ArgumentException>(
                string.Format("invalid invoice '{0}'", invoice));

            paymentNo.ThrowIfEmpty<ArgumentException>(
                string.Format("invalid paymentNo '{0}'", paymentNo));

            var tillId = dataManager.GetTillIdBySalePayInvoiceAndSeqNo(invoice, Convert.ToByte(paymentNo));
            if (!tillId.HasValue)
            {
                return 0;
            }

            return tillId.Value;
        }

        /// <summary>
        /// Unlike GetEpaySalesByInvoiceNo, rows are not merged: each sale row becomes its own line
        /// with Quantity 1. Sale location and rep are read by two GetSaleControl lookups per row,
        /// so every row's invoice needs a header.
        /// </summary>
        public List<ValsaVex.Sales.Entity.InvoiceDetail> GetInvoiceDetailsForEpay(int number, bool isEpay = false)
        {
            if (number == 0)
            {
                throw new ArgumentNullException("number");
            }

            return this.dataManager.GetSaleDetails(number, isEpay).Select(d => new ValsaVex.Sales.Entity.InvoiceDetail()
            {
                Id = d.Code,
                ProductCode = d.AccBarcode,
                ProductName = d.AccDesc,
                Quantity = 1,
                UnitSalePrice = d.SalePrice,
                EpayPan = d.EpayGiftCardPan,
                EpayProductID = d.SuppProdCode,
                InvoiceNumber = d.Invoice,
                SaleLocation = this.dataManager.GetSaleControl(d.Invoice).SaleLocation,
                SaleRep = this.dataManager.GetSaleControl(d.Invoice).SalesRep,
                BranchCode = d.BranchCode.ToString(),
                EpayActived = d.EpayActived
            }).ToList();
        }

        /// <summary>
        /// Returns gift-card lines that still need activation: the card number is non-blank and
        /// GiftCardActivated is not true, so both null and false pass.
        /// </summary>
        public List<ValsaVex.Sales.Entity.InvoiceDetail> GetInvoiceDetailsForGiftCard(int number)
        {
            if (number == 0)
            {
                throw new ArgumentNullException("number");
            }
            return this.dataManager.GetSaleDetails(number)
                .Where(x => { return (x.GiftCardNo.Trim().Length > 0 && x.GiftCardActivated != true); })
                .ToList()
               .Select(d => new ValsaVex.Sales.Entity.InvoiceDetail()
            {
                Id = d.Code,
                ProductCode = d.AccBarcode,
                ProductName = d.AccDesc,
                Quantity = 1,
                UnitSalePrice = d.SalePrice,
                InvoiceNumber = d.Invoice,
                SaleLocation = this.dataManager.GetSaleControl(d.Invoice).SaleLocation,
                SaleRep = this.dataManager.GetSaleControl(d.Invoice).SalesRep,
                BranchCode = d.BranchCode.ToString(),
                GiftCardNo = d.GiftCardNo,
                GiftCardActivated = d.GiftCardActivated ?? false,
                GiftCardResponse = d.GiftCardResponse
            }).ToList();
        }

        public bool isSalesControlBySaleLocation(string salesLocation)
        {
            return this.dataManager.isSalesControlBySaleLocation(salesLocation);
        }

        /// <summary>
        /// Invoice 0 throws; otherwise the payment rows are converted with ToPaymentList.
        /// </summary>
        public List<InvoicePayment> GetPayments(int invoiceNo)
        {
            if (invoiceNo == 0)
            {
                throw new ArgumentNullException("invoiceNo");
            }

            return this.dataManager.GetPayments(invoiceNo).ToPaymentList();
        }

        /// <summary>
        /// Returns false when the detail is missing, its item type is not exactly ProductStock
        /// (subclasses fail the GetType check), or the product code is blank. Otherwise the
        /// product's epay flag decides.
        /// </summary>
        public bool IsEpayInvoiceDetail(int id)
        {
            InvoiceDetail invoiceDetail = GetInvoiceDetail(id);
            if (invoiceDetail == null)
            {
                return false;
            }

            if (invoiceDetail.Item.GetType() != typeof (ProductStock))
            {
                return false;
            }

            var productCode = ((ProductStock) invoiceDetail.Item).Product.Code;
            if (string.IsNullOrWhiteSpace(productCode))
            {
                return false;
            }

            var p = new ProductManager();
            return p.IsEpayIntegrated(productCode);
        }

        /// <summary>
        /// Same lookup chain as GetEpayTransactionIdForRefund, but returns the epay PAN id, with an
        /// empty string when no link is found.
        /// </summary>
        public string GetEpayPanIdForRefund(int id)
        {
            if (id <= 0)
            {
                throw new ArgumentNullException("id");
            }

            var pInvoiceDetailId = this.dataManager.GetPurchaseInvoiceDetailId(id);
            if (pInvoiceDetailId <= 0)
            {
                return string.Empty;
            }

            return this.dataManager.GetEpayPanId(pInvoiceDetailId);
        }


        /// <summary>
        /// Totals TotalSalePrice per month for one year, with one row per month that has sales. No
        /// ordering is applied, so row order is up to the query.
        /// </summary>
        public IList<ModiData> getSalesData(string searchyear)
        {

            var query = from y in dataManager.ClientContext.SaleControls
                        where y.SaleDate.Value.Year.ToString() == searchyear
                        select y;

            var query2 = from p in query
                         let k = new { MonthName = p.SaleDate.Value.Month }
                         group p by k
                             into gcs
                             select new ModiData()
                             {
                                 // Month names come from the current culture, so the same data
                                 // gives different labels under different cultures.
                                 MonthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(gcs.Key.MonthName),
                                 SalesPrice = gcs.Sum(p => p.TotalSalePrice)
                             };


            return query2.ToList();
        }

        /// <summary>
        /// Result row of getSalesData. Only MonthName and SalesPrice are filled there, and Month
        /// keeps its default.
        /// </summary>
        public class ModiData
        {
            public int Month { get; set; }

            public string MonthName { get; set; }

            public decimal SalesPrice { get; set; }
        }

        #endregion

        #endregion

        /// <summary>
        /// Signature for a routine that takes branch names, a date range and an extract status and
        /// returns matching invoice numbers.
        /// </summary>
        private delegate IEnumerable<int> ReturnBranchInvoiceNosOfDateRangeAndExtractStatus(IEnumerable<string> branchNames, DateTime startDate, DateTime endDate, int extractStatus);

    }
}
