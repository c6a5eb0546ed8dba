/*
 * Reads sales rows from the shared ClientContext and copies them into entity objects, mostly
 * picking rows by a last-updated time. The list methods run a query, map each database row into
 * its entity, and return null rather than an empty list, so callers must check for null. The
 * refund lookups resolve a sale detail row to its invoice number and then load the whole sale
 * through GetSalesWithPaymentBySalesInvoiceNumber. The remaining methods check whether rows exist
 * by comparing counts, and build a resource summary through BookingManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Sales.Helpers;
using System.Transactions;
using System.Data.Linq;
using ValsaVex.Booking;
using ValsaVex.Booking.Data;
using System.Web.UI;
using ValsaVex.Sales.Entity;
using ValsaVex.Sales.Data;
using ValsaVex.Db;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        #region Sales

        /// <summary>
        /// Returns the sub-line rows picked by IsLastupdatedGreater, mapped into
        /// SalesSublineEntity. When no time is given, the filter is built from DateTime.Now
        /// instead. The result is null when nothing matches.
        /// </summary>
        public IList<SalesSublineEntity> GetSalesssublineByLastupdated(DateTime? lastmodifieddatetime)
        {

            // ToList runs the query here, so the projection below works on rows already in memory.
            var _salessublist = ClientContext.SalesSubDetails.Where(SalesSubDetailsPredicate.IsLastupdatedGreater(lastmodifieddatetime.HasValue ? lastmodifieddatetime.Value : DateTime.Now)).ToList();
            bool isdatanotnull = _salessublist != null && _salessublist.Count > 0;
            List<SalesSublineEntity> ssbulist = new List<SalesSublineEntity>();
            // An empty result skips the projection, and the method then ends up returning null.
            if (isdatanotnull)
            {
                // Each column is copied one to one. No defaults are put in for nullable fields.
                ssbulist.AddRange(_salessublist.Select(ssitem => new SalesSublineEntity
                {
                    Code = ssitem.Code,
                    InvoiceNumber = ssitem.InvoiceNumber,
                    ItemType = ssitem.ItemType,
                    ProductBarcode = ssitem.ProductBarcode,
                    ProductGroupName = ssitem.ProductGroupName,
                    ProductGST = ssitem.ProductGST,
                    ItemStatus = ssitem.ItemStatus,
                    ProductItemName = ssitem.ProductItemName,
                    SaleDetailCode = ssitem.SaleDetailCode,
                    SalePrice = ssitem.SalePrice,
                    CreatedBy = ssitem.CreatedBy,
                    CreatedDate = ssitem.CreatedDate,
                    LastUpdated = (ssitem.LastUpdated == null ? null : ssitem.LastUpdated)
                }));

            }




            // Callers get null, never an empty list.
            return (ssbulist != null && ssbulist.Count > 0) ? ssbulist : null;
        }



        /// <summary>
        /// Returns sale detail rows whose LastUpdated is at or after the given time. Rows must have
        /// a SaleControls header with the same invoice. The rows are mapped into SaleDetailsEntity,
        /// and the method returns null when nothing matches.
        /// </summary>
        public IList<SaleDetailsEntity> GetSaleDetailsByLastupdated(DateTime? lastmodifieddatetime)
        {



             // The header is only used as a join filter and only the detail side is selected. If
             // several headers share one invoice number, the join returns the detail row once for
             // each of them.
             var _salecollection =
                 (from saleheader in ClientContext.SaleControls
                  join saleitems in ClientContext.SaleDetails on saleheader.Invoice equals saleitems.Invoice
                  where saleitems.LastUpdated >= lastmodifieddatetime
                  select saleitems).ToList();


             IList<SaleDetailsEntity> _saledetaillist = new List<SaleDetailsEntity>();

             // Each row also triggers a call to GetSaleCombinationByInvoiceNumberandSaleCode, so
             // the work grows with the number of rows.
             foreach (var _saleitem in _salecollection)
             {
                 // The invoice number and branch code are turned into strings. A null
                 // IsDocketPrinted becomes false, and a null SystemStatus or StatusId becomes 0.
                 // MeasuredQty is copied as it is here, while SaleDetailList turns null into 0.
                 _saledetaillist.Add(
                     new SaleDetailsEntity()
                     {
                         ItemCode = _saleitem.Code,
                         InvoiceNumber = _saleitem.Invoice.ToString(),
                         IsProductSale = _saleitem.AccSale,
                         ItemNote = _saleitem.Notes,
                         ProductCode = _saleitem.SuppProdCode,
                         ProductDescription = _saleitem.AccDesc,
                         SalePrice = _saleitem.SalePrice,
                         SalesTax = _saleitem.SalesTax,
                         SupplierName = _saleitem.Supplier,
                         PurchaseDate = _saleitem.PurchDate,
                         PurchasePrice = _saleitem.PurchPrice,
                         ToSalesRep = (_saleitem.ToRepDate == null ? null : _saleitem.ToRepDate),
                         Barcode = _saleitem.AccBarcode,
                         BranchCode = _saleitem.BranchCode.ToString(),
                         Gst = _saleitem.Gst,
                         MeasuredQty = _saleitem.MeasuredQty,
                         Discount = _saleitem.Discount,
                         IsDocketPrinted = _saleitem.IsDocketPrinted != null ? _saleitem.IsDocketPrinted.Value : false,
                         SystemStatus = _saleitem.SystemStatus != null ? _saleitem.SystemStatus.Value : 0,
                         ItemStatus = _saleitem.StatusId != null ? _saleitem.StatusId.Value : 0,
                         LastUpdated = _saleitem.LastUpdated == null ? null : _saleitem.LastUpdated,
                         SalesComboInformation = GetSaleCombinationByInvoiceNumberandSaleCode(_saleitem.Invoice, _saleitem.Code),
                         RecMasterCode = _saleitem.RecMasterCode,
                         Tillid = _saleitem.Tillid,
                         RefundDetailCode = _saleitem.RfndCode != null ? _saleitem.RfndCode.Value : (int?)null,
                         RefundInvoiceNumber = _saleitem.RfndInvoice != null ? _saleitem.RfndInvoice.Value : (int?)null

                     });
             }



             // An empty collection becomes null for the caller.
             return (_saledetaillist != null && _saledetaillist.Count > 0) ? _saledetaillist : null;


    
        }



        /// <summary>
        /// Picks payments where either LastUpdated or Createddate is at or after the given time. A
        /// row that was created recently but has no LastUpdated still matches through the second
        /// test. Mapping is handed to SalepayHelper.ParseSalePayList, and the method returns null
        /// when nothing matches.
        /// </summary>
        public IList<Entity.SalePay> GetSalePayDetailsByLastupate(DateTime? lastmodifieddatetime)
        {
            // One context reference is used for the whole query.
            var dbContext = ClientContext;

            IList<Data.SalePay> _salepaycollection =
                   dbContext.SalePays.Where(salepayitems => salepayitems.LastUpdated >= lastmodifieddatetime
                   || salepayitems.Createddate >= lastmodifieddatetime).ToList();
            bool isvalid = _salepaycollection != null && _salepaycollection.Count > 0;
            return isvalid ? SalepayHelper.ParseSalePayList(_salepaycollection) : null;
        }

        /// <summary>
        /// Maps payment rows that are already loaded into Entity.SalePay, with no query of its own.
        /// A null argument makes Enumerable.Select throw ArgumentNullException. An empty argument
        /// gives null instead of an empty list.
        /// </summary>
        public List<Entity.SalePay> SalePayDetailsList(IList<Data.SalePay> salepayDetails)
        {
            List<Entity.SalePay> sp_dtlist = new List<Entity.SalePay>();
            // Each field is copied straight across. Nullable values stay null and get no defaults.
            sp_dtlist.AddRange(salepayDetails.Select(spayitem => new Entity.SalePay
            {
                Id = spayitem.Id,
                PayAmt = spayitem.PayAmt,
                DatePaid = (spayitem.DatePaid == null ? null : spayitem.DatePaid),
                DPSTextReferenace = spayitem.DPSTextReferenace,
                Fee = spayitem.Fee,
                Invoice = spayitem.Invoice,
                IsPayExtracted = spayitem.IsPayExtracted == null ? null : spayitem.IsPayExtracted,
                Months = spayitem.Months,
                PaymentGatewayTaxReferenace = spayitem.PaymentGatewayTaxReferenace,
                PaymentProviderId = spayitem.PaymentProviderId,
                PaymentReceiptText = spayitem.PaymentReceiptText,
                PayType = spayitem.PayType,
                ReconciledDate = (spayitem.ReconciledDate == null ? null : spayitem.ReconciledDate),
                ReconcileMasterRecord = spayitem.ReconcileMasterRecord,
                Referenace = spayitem.Referenace,
                SaleAdjInvoice = spayitem.SaleAdjInvoice,
                PaymentStatus = spayitem.PaymentStatus,
                SeqNo = spayitem.SeqNo,
                Tender = spayitem.Tender,
                TillId = spayitem.TillId == null ? null : spayitem.TillId,
                SaleLocation = spayitem.SaleLocation,
                CreditCardLastDigits = spayitem.CreditCardLastDigits,
                CreditPayment = spayitem.CreditPayment,
                Createddate = spayitem.Createddate,
                LastUpdated = spayitem.LastUpdated == null ? null : spayitem.LastUpdated,

            }).ToList());
            // Returns null when the input list was empty.
            return sp_dtlist != null && sp_dtlist.Count > 0 ? sp_dtlist : null;
        }


        /// <summary>
        /// Maps loaded SaleDetails rows the same way as GetSaleDetailsByLastupdated, except that a
        /// null MeasuredQty becomes 0. It also fills SalesSubLineList from each row's
        /// SalesubDetails association. The combo information is looked up once per row, and the
        /// method returns null for an empty input.
        /// </summary>
        public List<SaleDetailsEntity> SaleDetailList(IList<SaleDetails> saledetaillsit)
        {
            List<SaleDetailsEntity> _saledetlsit = new List<SaleDetailsEntity>();
            // For the sub-lines, only those whose SaleDetailCode and InvoiceNumber both match the
            // parent row are kept. For example, a row with Code 12 on invoice 500 keeps only the
            // sub-lines marked 12 and 500.
            _saledetlsit.AddRange(saledetaillsit.Select(saleItem => new SaleDetailsEntity
            {
                ItemCode = saleItem.Code,
                InvoiceNumber = saleItem.Invoice.ToString(),
                IsProductSale = saleItem.AccSale,
                ItemNote = saleItem.Notes,
                ProductCode = saleItem.SuppProdCode,
                ProductDescription = saleItem.AccDesc,
                SalePrice = saleItem.SalePrice,
                SalesTax = saleItem.SalesTax,
                SupplierName = saleItem.Supplier,
                PurchaseDate = saleItem.PurchDate,
                PurchasePrice = saleItem.PurchPrice,
                ToSalesRep = (saleItem.ToRepDate == null ? null : saleItem.ToRepDate),
                Barcode = saleItem.AccBarcode,
                BranchCode = saleItem.BranchCode.ToString(),
                Gst = saleItem.Gst,
                MeasuredQty = (saleItem.MeasuredQty == null ? 0 : saleItem.MeasuredQty.Value),
                Discount = saleItem.Discount,
                IsDocketPrinted = saleItem.IsDocketPrinted != null ? saleItem.IsDocketPrinted.Value : false,
                SystemStatus = saleItem.SystemStatus != null ? saleItem.SystemStatus.Value : 0,
                ItemStatus = saleItem.StatusId != null ? saleItem.StatusId.Value : 0,
                LastUpdated = (saleItem.LastUpdated == null ? null : saleItem.LastUpdated),
                SalesComboInformation = GetSaleCombinationByInvoiceNumberandSaleCode(saleItem.Invoice, saleItem.Code),
                RecMasterCode = saleItem.RecMasterCode,
                Tillid = saleItem.Tillid,
                RefundDetailCode = saleItem.RfndCode != null ? saleItem.RfndCode.Value : (int?)null,
                RefundInvoiceNumber = saleItem.RfndInvoice != null ? saleItem.RfndInvoice.Value : (int?)null,
                SalesSubLineList = saleItem.SalesubDetails.Where(subi => subi.SaleDetailCode == (saleItem.Code) && subi.InvoiceNumber == saleItem.Invoice)
                                   .Select(subi => new SalesSublineEntity
                                   {
                                       Code = subi.Code,
                                       InvoiceNumber = subi.InvoiceNumber,
                                       SaleDetailCode = subi.SaleDetailCode,
                                       ProductBarcode = subi.ProductBarcode,
                                       ProductGroupName = subi.ProductGroupName,
                                       ProductItemName = subi.ProductItemName,
                                       ProductGST = subi.ProductGST,
                                       SalePrice = subi.SalePrice,
                                       ItemType = subi.ItemType,
                                       ItemStatus = subi.ItemStatus,
                                       CreatedBy = subi.CreatedBy,
                                       CreatedDate = subi.CreatedDate,
                                       LastUpdated = (subi.LastUpdated == null ? null : subi.LastUpdated)
                                   }).ToList()

            }));
            // Null is returned for an empty input, as in the other list methods.
            return (_saledetlsit != null && _saledetlsit.Count > 0) ? _saledetlsit : null;
        }





        private SalesComboInformation GetSalesComboCollection(IList<SalesComboHeader> salescomboheaderdatacollection)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Finds the single detail row that matches IsRefundCodeExists for the given code. It then
        /// loads the whole sale, with its payments, for that row's invoice. SingleOrDefault throws
        /// InvalidOperationException when more than one row matches. The method returns null when
        /// no row matches or when no sale is found for the invoice.
        /// </summary>
        public SalesControlEntity GetSaleByRefundDetailCode(int refunddetailcode)
        {
            // The argument is passed to the predicate unchanged.
            var refundinvoicecode = refunddetailcode;
            var saleInvoice = ClientContext.SaleDetails.Where(SaleDetailsPredicate.IsRefundCodeExists(refundinvoicecode)).SingleOrDefault();
            if (saleInvoice == null)
            {
                return null;
            }
            // The invoice number is turned into a string because the sale loader takes the invoice
            // as text.
            string invoicecode = saleInvoice.Invoice.ToString();
            var _sales = GetSalesWithPaymentBySalesInvoiceNumber(invoicecode);
            if (_sales == null)
            {
                return null;
            }
            return _sales;
        }

        /// <summary>
        /// Needs two rows before it answers. First, some detail row must match IsRefundCodeExists
        /// with this value. Second, a detail row must match IsCode with the same value, and the
        /// sale for that second row's invoice is what gets returned. If either lookup finds
        /// nothing, the result is null, and either lookup throws if several rows match.
        /// </summary>
        public SalesControlEntity GetSaleOriginalInvoiceByRefundInvoiceCode(int refundinvoicecode)
        {
            // Both lookups use the same context instance.
            CpContext dbcontext = ClientContext;
            var refundcodeexists = dbcontext.SaleDetails.Where(SaleDetailsPredicate.IsRefundCodeExists(refundinvoicecode)).SingleOrDefault();
            if (refundcodeexists == null)
            {
                return null;
            }
            var saleInvoice = dbcontext.SaleDetails.Where(SaleDetailsPredicate.IsCode(refundinvoicecode)).SingleOrDefault();
            if (saleInvoice == null)
            {
                return null;
            }

            var _sales = GetSalesWithPaymentBySalesInvoiceNumber(saleInvoice.Invoice.ToString());
            if (_sales == null)
            {
                return null;
            }
            return _sales;
        }


        /// <summary>
        /// True when at least one SaleControls row has the given branch code. A branch code that is
        /// not a number within short's range makes short.Parse throw instead of returning false.
        /// </summary>
        public bool CheckForSalesExistsByBranchCode(string branchcode)
        {


            Int32 _salesdetailcountexists = 0;
            var dbcontext = ClientContext;
            // The count runs while the scope from CreateNoLockTransaction is open, so the read
            // uses whatever isolation that scope sets.
            using (var trans = CreateNoLockTransaction())
            {

                _salesdetailcountexists = dbcontext.SaleControls.Where(i => i.BranchCode == short.Parse(branchcode)).Count();
            }
            return _salesdetailcountexists > 0;
        }

        /// <summary>
        /// True when the invoice has at least one SaleDetails line.
        /// </summary>
        public bool CheckInvoiceForLineItemsByInvoiceNumber(int invoicenumber)
        {
            return ClientContext.SaleDetails.Where(SaleDetailsPredicate.InvoiceNumberIs(invoicenumber)).Count() > 0;
        }




        /// <summary>
        /// True only when the number of sub-line rows whose Code is in the list equals the list's
        /// length. An empty list finds 0 rows and gives false. A duplicate code counts twice in the
        /// input but only once in the query. For example, [5, 5] matching one row gives 1 against
        /// 2, so the result is false.
        /// </summary>
        public bool ValidateSalesSubEntryByCodeList(List<int> salesSubEntryCodeList)
        {
            int _inputlistcount = salesSubEntryCodeList.Count();
            var _totalsubitems = ClientContext.SalesSubDetails.Where(i => salesSubEntryCodeList.Contains(i.Code)).Count();

            return (_totalsubitems != 0 && _totalsubitems > 0) && (_inputlistcount == _totalsubitems);
        }

        /// <summary>
        /// Uses the same count rule as the method above, but against SaleDetails through IdsAre.
        /// The result is true only when every code in the list finds its own row, and an empty list
        /// gives false.
        /// </summary>
        public bool ValidateSalesSubEntryBySaleDetailCodeList(List<int> salessubsalesdetailcodelist)
        {
            int _inputlistcount = salessubsalesdetailcodelist.Count;
            var _saledetailsitem = ClientContext.SaleDetails.Where(SaleDetailsPredicate.IdsAre(salessubsalesdetailcodelist)).Count();
            var _totalsubitems = _saledetailsitem;
            return (_totalsubitems != 0 && _totalsubitems > 0) && (_inputlistcount == _totalsubitems);

        }




        /// <summary>
        /// Builds a resource summary from the booking data. A category id that is "0", null or
        /// blank returns null, and a non-numeric id makes int.Parse throw. With a name, the
        /// resource is found by id and name, and its header name is read through the resource's
        /// ResourceCatID. Without a name, the header is loaded straight from the id.
        /// </summary>
        private SalesResourceEntity GetSalesResourceDetails(string resourcecategoryid, string resourcecatName)
        {
            if (resourcecategoryid == "0" || string.IsNullOrWhiteSpace(resourcecategoryid))
            {
                return null;
            }
            int id = 0;
            id = int.Parse(resourcecategoryid);
            // A new BookingManager is created for each call.
            BookingManager _bookingmgr = new BookingManager();
            bool isempty = string.IsNullOrWhiteSpace(resourcecatName);
            if (!isempty)
            {

                // If a name was given but no resource matches, the method does not fall back to
                // the header lookup below. It goes on to return null.
                TblResource tbl = _bookingmgr.GetResourceInformationByHeaderIdAndResourceCategoryName(id, resourcecatName);
                if (tbl != null && tbl.ResourceCatID > 0)
                {
                    var resourceheaderinfo = _bookingmgr.GetResourceHeaderByHeaderId(tbl.ResourceCatID);
                    bool isresourceheaderfound = resourceheaderinfo != null;
                    // A missing header does not stop the result; the header name is just left
                    // empty.
                    return new SalesResourceEntity
                    {
                        ResourceHeaderCode = tbl.ResourceCatID,
                        ResourceName = tbl.ResourceName,
                        ResourceDescription = tbl.ResourceDescription,
                        ResourceHeaderName = isresourceheaderfound ? resourceheaderinfo.ResourceHeaderName : string.Empty

                    };
                }

            }


            if (isempty)
            {
                // Here the id is taken as a header id, and the resource name and description come
                // back empty.
                TblResourceHeader tblheader = _bookingmgr.GetResourceHeaderByHeaderId(id);
                if (tblheader != null && tblheader.ResoruceHeaderID > 0)
                {
                    return new SalesResourceEntity
                    {
                        ResourceHeaderCode = tblheader.ResoruceHeaderID,
                        ResourceName = string.Empty,
                        ResourceDescription = string.Empty,
                        ResourceHeaderName = string.IsNullOrWhiteSpace(tblheader.ResourceHeaderName) ? string.Empty : tblheader.ResourceHeaderName
                    };
                }
            }
            // Reached when the lookup that was chosen found nothing usable.
            return null;

        }




    }
}
