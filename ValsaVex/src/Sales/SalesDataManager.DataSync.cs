/*
 * Builds sales data for syncing and for extracted-invoice views. GetExtractedInvoices reads audit
 * rows from GetExtractedInvoiceAudits, groups them into invoices and then into detail lines. The
 * two sync entry points first cut the cutoff time down to a fixed precision. They then call four
 * per-table fetchers (headers, details, sublines, payments) and add every non-empty result to one
 * SalesDataInformationSync. The local variant uses DateTime and drops milliseconds; the UTC
 * variant uses DateTimeOffset at zero offset and keeps milliseconds. The fetchers shown here
 * return null instead of an empty list, so every caller checks both null and Count.
 */
namespace ValsaVex.Sales
{
    using ValsaVex.CardFile;
    using ValsaVex.Db;
    using ValsaVex.Inventory;
    using ValsaVex.Inventory.Entity;
    using ValsaVex.Publicmodels.PublicModelInformation;
    using ValsaVex.Sales.Data;
    using ValsaVex.Sales.Entity;
    using ValsaVex.Sales.Helpers;
    using SalePay = ValsaVex.Sales.Entity.SalePay;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public partial class SalesDataManager : DataManager
    {
        /// <summary>
        /// Returns null, not an empty list, when no audit rows exist for the group and date range,
        /// so callers must null-check the result.
        /// </summary>
        public List<Invoice> GetExtractedInvoices(string groupName, DateTime startDate, DateTime endDate)
        {
            List<Invoice> invoices = null;
            List<SaleMovementAudits> invoiceAudits = GetExtractedInvoiceAudits(groupName, startDate, endDate);
            if (invoiceAudits != null && invoiceAudits.Count > 0)
            {
                invoices = new List<Invoice>();
                // An invoice is keyed on number, movement date, contact and branch together. The
                // same invoice number seen with two different movement dates or branches therefore
                // yields two separate Invoice objects.
                var invGroups = invoiceAudits.GroupBy(d => new { d.FIExtractedInvoiceNumber, d.MovDate, d.FIContact ,d.BranchCode , d.BranchName})
                    .Select(g => new { InvoiceNumber = g.Key.FIExtractedInvoiceNumber, SaleDate = g.Key.MovDate, ContactName = g.Key.FIContact,BranchCode=g.Key.BranchCode ,BranchName=g.Key.BranchName, detailAudits=g.ToList()}).ToList();
                foreach (var invGroup in invGroups)
                {
                    List<InvoiceDetail> invDetails = null;
                    Invoice invoice = new Invoice();
                    // MovDate must be set on every audit row, because Value on an empty nullable
                    // throws InvalidOperationException.
                    invoice.DatedOn = invGroup.SaleDate.Value;
                    invoice.Number = invGroup.InvoiceNumber;
                    invoice.Contact = new CardFile.Contact() { Name = invGroup.ContactName };
                    invoice.Branch = new Branch() { Code = invGroup.BranchCode, Name = invGroup.BranchName };
                    if (invGroup.detailAudits != null && invGroup.detailAudits.Count > 0)
                    {
                        invDetails = new List<InvoiceDetail>();
                        // Audit rows that agree on type, account reference, GST, purchase price
                        // and amount collapse into one detail line, and no count is kept. Example:
                        // three identical rows of amount 5.00 give one detail with UnitPrice 5.00,
                        // not a quantity of 3.
                        var itemTaxGroup = invGroup.detailAudits.GroupBy(d => new
                        {
                            d.TransType,
                            d.FIAccRef,
                            d.Gst,
                            d.FIPurchasePrice,
                            d.TransAmount
                        }).Select(g => new
                        {
                            ProductName = g.Key.TransType,
                            AccountReference = g.Key.FIAccRef,
                            TaxPercentage = g.Key.Gst,
                            PurchasePrice = g.Key.FIPurchasePrice,
                            UnitPrice = g.Key.TransAmount

                        }).ToList();
                      foreach(var item in itemTaxGroup)
                       {
                            InvoiceDetail invDetail = new InvoiceDetail();
                            ProductStock stk = new ProductStock() { Product = new Product { Name = item.ProductName } };
                            invDetail.Item = stk;
                            invDetail.AccountReference = item.AccountReference;
                            // Gst, FIPurchasePrice and TransAmount are read through Value, so a
                            // null in any grouped row throws here.
                            invDetail.TaxPercentage = item.TaxPercentage.Value;
                            invDetail.PurchasePrice = item.PurchasePrice.Value;
                            invDetail.UnitPrice = item.UnitPrice.Value;
                            invDetails.Add(invDetail);
                        }
                        // Details is only assigned inside this branch; otherwise it keeps whatever
                        // default Invoice gives it.
                        invoice.Details = invDetails;
                    }

                    invoices.Add(invoice);
                }
            }
            return invoices;
        }

        /// <summary>
        /// lastmodifieddate must have a value, since Value is read without a check and throws on
        /// null.
        /// </summary>
        public SalesDataInformationSync GetSalesInformationByDateRangeForDataSync(DateTime? lastmodifieddate)
        {

            SalesDataInformationSync salesdatainformationsync = new SalesDataInformationSync();
            // Rebuilding from parts drops the sub-second part and yields Kind Unspecified.
            // Example: 10:15:30.750 becomes 10:15:30, so the cutoff passed to the fetchers is a
            // whole second.
            DateTime lastmodifieddatetime = new DateTime(lastmodifieddate.Value.Year, lastmodifieddate.Value.Month,lastmodifieddate.Value.Day,lastmodifieddate.Value.Hour,lastmodifieddate.Value.Minute,lastmodifieddate.Value.Second);

            #region GET SALES HEADER
            IList<SalesControlEntity> salesheaders = GetSaleHeaderByLastupdated(lastmodifieddatetime);
            // The null check is needed because a fetcher may return null rather than an empty
            // list.
            if (salesheaders != null && salesheaders.Count > 0)
            {
                salesdatainformationsync.salesheaderlist.AddRange(salesheaders);
            }
            #endregion

            #region GET SALES DETAILS
            IList<SaleDetailsEntity> saledetails = GetSaleDetailsByLastupdated(lastmodifieddatetime);
            if (saledetails != null && saledetails.Count > 0)
            {
                salesdatainformationsync.salesdetailslist.AddRange(saledetails);
            }
            #endregion


            #region GET SALE SUBLINE ITEMS
            IList<SalesSublineEntity> ssitems = GetSalesssublineByLastupdated(lastmodifieddatetime);
            if (ssitems != null && ssitems.Count > 0)
            {
                salesdatainformationsync.salessublineitemlist.AddRange(ssitems);
            }
            #endregion

            #region GET SALE SALEPAY ITEMS
            IList<SalePay> salepay = GetSalePayDetailsByLastupate(lastmodifieddatetime);
            if (salepay != null && salepay.Count > 0)
            {
                salesdatainformationsync.salepay.AddRange(salepay);
            }
            #endregion

            // Sublines are left out of this test, so a result holding only subline rows is
            // discarded and null is returned.
            if (salesdatainformationsync.salepay.Count > 0 || salesdatainformationsync.salesheaderlist.Count > 0 || salesdatainformationsync.salesdetailslist.Count > 0)
            {
                return salesdatainformationsync;
            }
            return null;
        }

        /// <summary>
        /// The join keeps only detail rows whose Invoice matches a sale header, so details without
        /// a header are not returned. ModifiedDateUTC is rebuilt as a zero-offset DateTimeOffset to
        /// millisecond precision before being compared with the cutoff.
        /// </summary>
        public IList<SaleDetailsEntity> GetSaleDetailsByLastupdatedUTC(DateTimeOffset? lastmodifieddatetimeUTC)
        {
            var salelist = (from saleheader in ClientContext.SaleControls
                            join saleitems in ClientContext.SaleDetails on saleheader.Invoice equals saleitems.Invoice
                            where new DateTimeOffset(saleitems.ModifiedDateUTC.Year, saleitems.ModifiedDateUTC.Month, saleitems.ModifiedDateUTC.Day
                            , saleitems.ModifiedDateUTC.Hour, saleitems.ModifiedDateUTC.Minute, saleitems.ModifiedDateUTC.Second, saleitems.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= lastmodifieddatetimeUTC
                            select saleitems).ToList<SaleDetails>();



            IList<SaleDetailsEntity> salelistEntity = new List<SaleDetailsEntity>();
            foreach (var ssitem in salelist)
            {
                // Each row triggers its own GetSaleCombinationByInvoiceNumberandSaleCode lookup,
                // so cost grows with the number of changed details. Missing docket, status and
                // item-status values fall back to false and 0. Refund fields stay null when the
                // source is null.
                salelistEntity.Add(new SaleDetailsEntity()
                {
                    ItemCode = ssitem.Code,
                    InvoiceNumber = ssitem.Invoice.ToString(),
                    IsProductSale = ssitem.AccSale,
                    ItemNote = ssitem.Notes,
                    ProductCode = ssitem.SuppProdCode,
                    ProductDescription = ssitem.AccDesc,
                    SalePrice = ssitem.SalePrice,
                    SalesTax = ssitem.SalesTax,
                    SupplierName = ssitem.Supplier,
                    PurchaseDate = ssitem.PurchDate,
                    PurchasePrice = ssitem.PurchPrice,
                    ToSalesRep = ssitem.ToRepDate.HasValue ? ssitem.ToRepDate.Value : (DateTime?)null,
                    Barcode = ssitem.AccBarcode,
                    BranchCode = ssitem.BranchCode.ToString(),
                    Gst = ssitem.Gst,
                    MeasuredQty = ssitem.MeasuredQty,
                    Discount = ssitem.Discount,
                    IsDocketPrinted = ssitem.IsDocketPrinted != null ? ssitem.IsDocketPrinted.Value : false,
                    SystemStatus = ssitem.SystemStatus != null ? ssitem.SystemStatus.Value : 0,
                    ItemStatus = ssitem.StatusId != null ? ssitem.StatusId.Value : 0,
                    LastUpdated = ssitem.LastUpdated.HasValue ? ssitem.LastUpdated.Value : (DateTime?)null,
                    SalesComboInformation = GetSaleCombinationByInvoiceNumberandSaleCode(ssitem.Invoice, ssitem.Code),
                    RecMasterCode=ssitem.RecMasterCode,
                    Tillid=ssitem.Tillid,
                    RefundDetailCode = ssitem.RfndCode != null ? ssitem.RfndCode.Value : (int?)null,
                    RefundInvoiceNumber = ssitem.RfndInvoice != null ? ssitem.RfndInvoice.Value : (int?)null
                });
            }
            // Returns null instead of an empty list when nothing matched, to match the other
            // fetchers.
            if (salelistEntity != null && salelistEntity.Count > 0)
            {
                return salelistEntity;
            }
            return null;
        }
        /// <summary>
        /// Unlike the other UTC fetchers, this one filters through
        /// SalesSubDetailsPredicate.isCreatedDateGreaterUTC. A null cutoff is replaced by the
        /// current UTC time rather than rejected.
        /// </summary>
        public IList<SalesSublineEntity> GetSalesssublineByLastupdatedUTC(DateTimeOffset? lastmodifieddatetimeUTC)
        {

            List<SalesSubDetails> list = ClientContext.SalesSubDetails.Where(SalesSubDetailsPredicate.isCreatedDateGreaterUTC(lastmodifieddatetimeUTC.HasValue ? lastmodifieddatetimeUTC.Value : DateTime.UtcNow)).ToList();

            // ToList does not return null, so hasLines depends only on the row count.
            bool hasLines = list != null && list.Count > 0;

            List<SalesSublineEntity> listEntity = new List<SalesSublineEntity>();
            if (hasLines)
            {
                // Maps each stored subline field for field. Only LastUpdated is passed through the
                // nullable check, and CreatedDate is copied as-is.
                listEntity.AddRange(list.Select(ssitem => new SalesSublineEntity()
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
                    LastUpdated = ssitem.LastUpdated.HasValue ? ssitem.LastUpdated.Value : (DateTime?)null,
                    CreatedBy = ssitem.CreatedBy,
                    CreatedDate = ssitem.CreatedDate
                }));
            }


            // An empty list becomes null here, which the sync method then skips.
            if (listEntity != null && listEntity.Count > 0)
            {
                return listEntity;
            }
            return null;
        }
        /// <summary>
        /// Uses the same zero-offset, millisecond comparison on ModifiedDateUTC as the detail
        /// fetcher. Data.SalePay is the stored row; the SalePay alias in the return type is the
        /// entity type that SalepayHelper.ParseSalePayList produces.
        /// </summary>
        public IList<SalePay> GetSalePayDetailsByLastupatedUTC(DateTimeOffset? lastmodifieddatetimeUTC)
        {

            IList<Data.SalePay> salepaylist = ClientContext.SalePays.Where
                (salepayitems=> new DateTimeOffset(salepayitems.ModifiedDateUTC.Year, salepayitems.ModifiedDateUTC.Month, salepayitems.ModifiedDateUTC.Day
                            , salepayitems.ModifiedDateUTC.Hour, salepayitems.ModifiedDateUTC.Minute, salepayitems.ModifiedDateUTC.Second, salepayitems.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= lastmodifieddatetimeUTC).ToList();
            if (salepaylist != null && salepaylist.Count > 0)
            {
                // Conversion to the entity type happens only when at least one row matched;
                // otherwise null is returned.
                return SalepayHelper.ParseSalePayList(salepaylist);
            }
            return null;
        }

        /// <summary>
        /// UTC counterpart of GetSalesInformationByDateRangeForDataSync. It takes the same path
        /// through header, detail, subline and payment fetchers and applies the same empty-result
        /// rule.
        /// </summary>
        public SalesDataInformationSync GetSalesInformationByDateRangeForDataSyncUTC(DateTimeOffset? lastmodifieddateUTC)
        {

            SalesDataInformationSync salesdatainformationsync = new SalesDataInformationSync();
            // The wall-clock fields are copied and the offset is forced to zero, so the value is
            // relabelled rather than converted. Example: 10:00 at +02:00 becomes 10:00 at +00:00,
            // not 08:00 UTC. Sub-millisecond ticks are dropped, and a null argument throws on
            // Value.
            DateTimeOffset lastmodifieddatetimeUTC = new DateTimeOffset(lastmodifieddateUTC.Value.Year, lastmodifieddateUTC.Value.Month, lastmodifieddateUTC.Value.Day, lastmodifieddateUTC.Value.Hour, lastmodifieddateUTC.Value.Minute, lastmodifieddateUTC.Value.Second, lastmodifieddateUTC.Value.Millisecond, TimeSpan.Zero);

            #region GET SALES HEADER
            // Header rows are fetched first, but nothing here depends on that order; each fetch
            // uses the same cutoff on its own.
            IList<SalesControlEntity> salesheaders = GetSaleHeaderByLastupdatedUTC(lastmodifieddatetimeUTC);
            if (salesheaders != null && salesheaders.Count > 0)
            {
                salesdatainformationsync.salesheaderlist.AddRange(salesheaders);
            }
            #endregion

            #region GET SALES DETAILS
            IList<SaleDetailsEntity> saledetails = GetSaleDetailsByLastupdatedUTC(lastmodifieddatetimeUTC);
            if (saledetails != null && saledetails.Count > 0)
            {
                salesdatainformationsync.salesdetailslist.AddRange(saledetails);
            }
            #endregion


            #region GET SALE SUBLINE ITEMS
            // Subline rows are added to the payload but, as below, cannot on their own make the
            // method return it.
            IList<SalesSublineEntity> ssitems = GetSalesssublineByLastupdatedUTC(lastmodifieddatetimeUTC);
            if (ssitems != null && ssitems.Count > 0)
            {
                salesdatainformationsync.salessublineitemlist.AddRange(ssitems);
            }
            #endregion

            #region GET SALE SALEPAY ITEMS
            IList<SalePay> salepay = GetSalePayDetailsByLastupatedUTC(lastmodifieddatetimeUTC);
            if (salepay != null && salepay.Count > 0)
            {
                salesdatainformationsync.salepay.AddRange(salepay);
            }
            #endregion

            // Returns the payload only when payments, headers or details were found. Otherwise it
            // returns null, even if sublines were collected.
            if (salesdatainformationsync.salepay.Count > 0 || salesdatainformationsync.salesheaderlist.Count > 0 || salesdatainformationsync.salesdetailslist.Count > 0)
            {
                return salesdatainformationsync;
            }
            return null;
        }


    }
}
