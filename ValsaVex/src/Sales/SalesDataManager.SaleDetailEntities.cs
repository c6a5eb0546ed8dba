/*
 * Reads sales data through ClientContext and reshapes part of it into entity objects. Sale detail
 * rows for an invoice become SaleDetailsEntity objects. Each one carries combo information, which
 * the helper chain builds from the combo header row and then from that header's combo items. Those
 * private helpers return null instead of an empty result, so a detail with no combo header or no
 * combo items gets null SalesComboInformation. The public methods run direct queries: sale details
 * by one or many invoice numbers, and sale pays or their till by invoice, sequence number, ids or
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Sales.Data;
using ValsaVex.Sales.Entity;
using System.Data.Linq;
using ValsaVex.Db;
using SalePay = ValsaVex.Sales.Data.SalePay;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        #region common
        /// <summary>
        /// With linecode 0, every detail row of the invoice is mapped; any other value narrows the
        /// result to the row whose code matches. The invoice number is passed to the predicate as a
        /// string. The result is null, not an empty list, when nothing matches.
        /// </summary>
        private List<SaleDetailsEntity> GetSalesDetailEntityByInvoiceNumber(int invoicenumber, int linecode = 0)
        {
            List<SaleDetailsEntity> salelist = new List<SaleDetailsEntity>();
            var salesdetailslist = from saleItem in ClientContext.SaleDetails
                                   select saleItem;
            ClientContext.SalesSubDetails.ToList();
            if (linecode == 0)
            {
                salesdetailslist = salesdetailslist.Where(SaleDetailsPredicate.IsInvoiceNumber(invoicenumber.ToString()));
                salesdetailslist.ToList();
            }
            else
            {
                salesdetailslist = salesdetailslist.Where(SaleDetailsPredicate.IsInvoiceNumber(invoicenumber.ToString()));
                salesdetailslist = salesdetailslist.Where(SaleDetailsPredicate.IsCode(linecode));
            }

            salesdetailslist.ToList();
            if (salesdetailslist != null)
            {
                // One entity is built per matching row, and each row's combo information costs a
                // further header lookup keyed by that row's invoice and code. Nullable columns for
                // measured quantity, docket flag, system status and item status collapse to 0 or
                // false here.
                salelist.AddRange(salesdetailslist.Select(saleItem => new SaleDetailsEntity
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
                    ToSalesRep = saleItem.ToRepDate.HasValue ? saleItem.ToRepDate.Value : (DateTime?)null,
                    Barcode = saleItem.AccBarcode,
                    BranchCode = saleItem.BranchCode.ToString(),
                    Gst = saleItem.Gst,
                    MeasuredQty = (saleItem.MeasuredQty != null && saleItem.MeasuredQty.HasValue) ? saleItem.MeasuredQty.Value : new decimal(0),
                    Discount = (decimal?)saleItem.Discount,
                    IsDocketPrinted = (saleItem.IsDocketPrinted != null && saleItem.IsDocketPrinted.HasValue) ? saleItem.IsDocketPrinted.Value : false,
                    SystemStatus = (saleItem.SystemStatus != null && saleItem.SystemStatus.HasValue) ? saleItem.SystemStatus.Value : 0,
                    ItemStatus = (saleItem.StatusId != null && saleItem.StatusId.HasValue) ? saleItem.StatusId.Value : 0,
                    LastUpdated = (saleItem.LastUpdated != null && saleItem.LastUpdated.HasValue) ? saleItem.LastUpdated : default(DateTime?),
                    SalesComboInformation = GetSaleCombinationByInvoiceNumberandSaleCode(saleItem.Invoice, saleItem.Code),
                    RecMasterCode = saleItem.RecMasterCode,
                    Tillid = saleItem.Tillid,
                    RefundDetailCode = saleItem.RfndCode ?? (int?)null,
                    RefundInvoiceNumber = saleItem.RfndInvoice ?? (int?)null
                }));
                if (salelist != null && salelist.Count > 0)
                {
                    return salelist;
                }            
            }
            return null;
        }

        /// <summary>
        /// SingleOrDefault throws if more than one header matches the same invoice and sale code. A
        /// header whose Code is not positive is treated as absent.
        /// </summary>
        private SalesComboInformation GetSaleCombinationByInvoiceNumberandSaleCode(int invoicenumber, int salecode)
        {
            SalesComboHeader order = ClientContext.SalesComboHeader
                                    .Where(SalesComboHeaderPredicate.IsInvoice(invoicenumber))
                                    .Where(SalesComboHeaderPredicate.IsSaleCode(salecode))
                                    .SingleOrDefault();
            if (order != null && order.Code > 0)
            {
                SalesComboInformation combinationobj = new SalesComboInformation
                {
                    Code = order.Code,
                    InvoiceNumber = order.InvoiceNumber,
                    ParentBarCode = order.ItemParentBarCode,
                    ItemBarCode = string.IsNullOrWhiteSpace(order.ItemBarcode) ? string.Empty : order.ItemBarcode,
                    RetailPrice = order.RetailPrice,
                    SaleDetailsCode = order.SaleDetailCode,
                    SegmentCode = order.SegmentCode,
                    TaxAmount = order.TaxAmount,
                    ComboItemList = GetSaleComboItemAttachmentBySaleInvoiceSaleDetailCode(order.Code, int.Parse(order.InvoiceNumber), order.SaleDetailCode)
                };
                // A header with no combo items yields null, so callers see such a combo the same
                // as having none.
                if (order != null && combinationobj.ComboItemList != null && combinationobj.ComboItemList.Count() > 0)
                {
                    return combinationobj;
                }
            }
            return null;
        }

        /// <summary>
        /// The variable invoiceno holds the combo header code and saleinvoiceno holds the invoice
        /// number. Items are matched on both of them.
        /// </summary>
        private List<SalesComboItems> GetSaleComboItemAttachmentBySaleInvoiceSaleDetailCode(int comboheadercode, int invoicenumber, int saledetailcode)
        {
            int invoiceno = comboheadercode;
            int saleinvoiceno = invoicenumber;
            List<SalesComboItems> comboAttachmentCollection = new List<SalesComboItems>();
            List<SaleComboItem> combattlist = ClientContext.SaleComboItem
                               .Where(SaleComboItemPredicate.IsInvoice(saleinvoiceno))
                               .Where(SaleComboItemPredicate.IsComboHeader(invoiceno)).ToList();
            if (combattlist != null && combattlist.Count > 0)
            {
                foreach (var payitem in combattlist)
                {
                    comboAttachmentCollection.Add(new SalesComboItems
                    {
                        Code = payitem.Code,
                        ComboShortName = payitem.ComboShortName,
                        CategoryName = payitem.CategoryName,
                        SegmentationCode = payitem.SegmentCode
                    });
                }
                return comboAttachmentCollection;
            }
            return null;
        }

        /// <summary>
        /// The input sequence is enumerated once for Count and again for each batch, so it must
        /// yield the same numbers every time. An empty sequence returns an empty list without
        /// querying.
        /// </summary>
        public IList<SaleDetails> GetSaleDetailsByInvoiceNumbers(IEnumerable<int> numbers)
        {
            List<SaleDetails> saledetails = new List<SaleDetails>();
            int numbercount = numbers.Count();
            if (numbercount <= 0)
                return saledetails;
            // One context instance is captured so every batch query runs against the same context.
            var context = ClientContext;
            // 2100 is a limit on SQL Server parameters being sent in a SQL
            // statement
            int max = numbercount / 2098 + 1; // look for remainder
                                              // iterate through list to safely pull a record less than 2100
            for (var i = 0; i < max; ++i)
            {
                var offset = i * 2098;
                if (offset > numbercount)
                    break;
                List<int> numberList = numbers
                                    .Skip(offset) // move to the current offset
                                    .Take(2098) // grab the next 2098
                                    .ToList(); // turn it in to a list
                // Each batch runs its own query. The rows are appended in batch order, so the
                // combined list follows the order of the input chunks, not any database-wide
                // ordering.
                var sales = context.SaleDetails
                                     .Where(SaleDetailsPredicate.InvoiceNumbersAre(numberList)).ToList();
                saledetails.AddRange(sales);
            }
            return saledetails;
        }
        #endregion

        #region sales
        /// <summary>
        /// When isEpay is true the call is handed to GetEpaySaleDetails; otherwise every detail row
        /// whose Invoice equals number is returned, which may be an empty list.
        /// </summary>
        public List<SaleDetails> GetSaleDetails(int number, bool isEpay = false)
        {
            if (isEpay)
            {
                return GetEpaySaleDetails(number);
            }
            return ClientContext.SaleDetails.Where(d => d.Invoice == number).ToList();
        }

        /// <summary>
        /// Returns the Tills navigation of the pay row identified by invoice and sequence number,
        /// or null when no row matches. SingleOrDefault throws if the pair matches more than one
        /// row.
        /// </summary>
        public Tills GetTillBySalePayInvoiceAndSeqNo(int invoiceNo, byte seqNo)
        {
            return
                ClientContext.SalePays
                    .Where(SalePayPredicate.InvoiceNumberIs(invoiceNo))
                        .Where(SalePayPredicate.SeqNoIs(seqNo))
                            .Select(d => d.Tills)
                                .SingleOrDefault();
        }

        /// <summary>
        /// Same lookup as GetTillBySalePayInvoiceAndSeqNo but projects only TillId. The result is
        /// null both when no row matches and when the matching row has no till id.
        /// </summary>
        public short? GetTillIdBySalePayInvoiceAndSeqNo(int invoiceNo, byte seqNo)
        {
            return
                ClientContext.SalePays
                    .Where(SalePayPredicate.InvoiceNumberIs(invoiceNo))
                        .Where(SalePayPredicate.SeqNoIs(seqNo))
                            .Select(d => d.TillId)
                                .SingleOrDefault();
        }

        public IList<SalePay> GetSalePays(IEnumerable<int> ids)
        {
            var context = ClientContext;
            // The query is materialised before the list is handed, with the same context that
            // loaded it, to SetClientContext.
            var list = context.SalePays.Where(SalePayPredicate.IdsAre(ids)).ToList();
            return list.SetClientContext(context);
        }

        public SalePay GetSalePay(int code)
        {
            // SingleOrDefault yields null when no pay has this code and throws when several do, so
            // the null check below only passes that null through.
            var data = ClientContext.SalePays.Where(SalePayPredicate.CodeIs(code)).SingleOrDefault();
            if (data != null)
            {
                return data;
            }
            return null;
        }
        #endregion
    }

}
