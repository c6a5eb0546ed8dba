using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.CardFile.Data;
using ValsaVex.CardFile.Entity;
using ValsaVex.Sales.Data;
using ValsaVex.Sales.Entity;
using ValsaVex.Sales.Helpers;
using SaleControl = ValsaVex.Sales.Data.SaleControl;

namespace ValsaVex.Sales
{
    /// <summary>
    /// Invoice look-ups that return SalesControlEntity: one invoice by number (header only, with
    /// its lines, with one line, with its payments), sales of a date range, and the sale headers
    /// changed since a time for the sync package.
    /// </summary>
    public partial class SalesDataManager : DataManager
    {
        #region Invoice look-ups

        /// <summary>
        /// Header, customer, receipt resource and every line of the invoice; payments are not
        /// loaded. Null when the number is not an invoice.
        /// </summary>
        public SalesControlEntity GetInvoiceDetailsByInvoiceNumber(string invoicenumber)
        {
            var invoice = GetSalesControlEntityByInvoiceNumber(invoicenumber);
            if (invoice == null)
            {
                return null;
            }
            invoice.SaleDetails = GetSalesDetailEntityByInvoiceNumber(invoice.Invoice);
            return invoice;
        }

        /// <summary>
        /// As GetInvoiceDetailsByInvoiceNumber, with each line's sub-lines.
        /// </summary>
        public SalesControlEntity GetInvoiceDetailsByInvoiceNumberV2(string invoicenumber)
        {
            var invoice = GetSalesControlEntityByInvoiceNumber(invoicenumber);
            if (invoice == null)
            {
                return null;
            }
            invoice.SaleDetails = GetSalesDetailEntityByInvoiceNumberV2(invoice.Invoice);
            return invoice;
        }

        /// <summary>
        /// Header of the invoice with only the line whose code is given; SaleDetails is null when
        /// the invoice has no such line. Null when the number is not an invoice.
        /// </summary>
        public SalesControlEntity GetInvoiceByInvoiceNumberAndLineCode(string invoicenumber, int salelineitemcode)
        {
            var invoice = GetSalesControlEntityByInvoiceNumber(invoicenumber);
            if (invoice == null)
            {
                return null;
            }
            invoice.SaleDetails = GetSalesDetailEntityByInvoiceNumber(invoice.Invoice, salelineitemcode);
            return invoice;
        }

        /// <summary>
        /// As GetInvoiceByInvoiceNumberAndLineCode, with the line's sub-lines.
        /// </summary>
        public SalesControlEntity GetInvoiceByInvoiceNumberAndLineCodeV2(string invoicenumber, int salelineitemcode)
        {
            var invoice = GetSalesControlEntityByInvoiceNumber(invoicenumber);
            if (invoice == null)
            {
                return null;
            }
            invoice.SaleDetails = GetSalesDetailEntityByInvoiceNumberV2(invoice.Invoice, salelineitemcode);
            return invoice;
        }

        /// <summary>
        /// Header, customer and receipt resource only: SaleDetails and SalePayEntity stay null.
        /// Null when the number is not an invoice.
        /// </summary>
        public SalesControlEntity GetInvoiceHeaderDataonlyByInvoicenumber(string invoicenumber)
        {
            return GetSalesControlEntityByInvoiceNumber(invoicenumber);
        }

        /// <summary>
        /// The whole invoice: header, customer, receipt resource, lines with their sub-lines, and
        /// payments (SalePayEntity is null when it has none). Null when the number is not an
        /// invoice.
        /// </summary>
        public SalesControlEntity GetSalesWithPaymentBySalesInvoiceNumber(string invoicenumber)
        {
            var invoice = GetSalesControlEntityByInvoiceNumber(invoicenumber);
            if (invoice == null)
            {
                return null;
            }
            invoice.SaleDetails = GetSalesDetailEntityByInvoiceNumberV2(invoice.Invoice);
            var salepays = ClientContext.SalePays.Where(SalePayPredicate.InvoiceNumberIs(invoice.Invoice)).OrderBy(p => p.SeqNo).ToList();
            invoice.SalePayEntity = salepays.Count > 0 ? salepays.ParseSalePayList() : null;
            return invoice;
        }

        /// <summary>
        /// Sales dated from startdate to enddate (calendar days, both inclusive; a null bound is
        /// open), of one branch when branchcode is given, each with its lines and payments.
        /// Returns an empty list when none match.
        /// </summary>
        public IList<SalesControlEntity> GetSalesInformationByDateRange(DateTime? startdate, DateTime? enddate, string branchcode = "")
        {
            IQueryable<SaleControl> query = ClientContext.SaleControls;
            if (startdate.HasValue)
            {
                DateTime start = startdate.Value.Date;
                query = query.Where(d => d.SaleDate.HasValue && d.SaleDate.Value.Date >= start);
            }
            if (enddate.HasValue)
            {
                DateTime end = enddate.Value.Date;
                query = query.Where(d => d.SaleDate.HasValue && d.SaleDate.Value.Date <= end);
            }
            if (!string.IsNullOrWhiteSpace(branchcode))
            {
                query = query.Where(SaleControl.BranchCodeIs(short.Parse(branchcode)));
            }

            var result = new List<SalesControlEntity>();
            foreach (var header in query.OrderBy(d => d.Invoice).ToList())
            {
                var sale = ToSalesControlEntity(header);
                sale.SaleDetails = header.SaleDetails.Count > 0 ? SaleDetailList(header.SaleDetails) : null;
                sale.SalePayEntity = header.SalePay.Count > 0 ? SalePayDetailsList(header.SalePay) : null;
                result.Add(sale);
            }
            return result;
        }

        /// <summary>
        /// As GetSalesInformationByDateRange for all branches, built for long periods: lines and
        /// payments are read in batches by invoice number rather than invoice by invoice.
        /// </summary>
        public IList<SalesControlEntity> GetSalesDatePeriodLarge(DateTime? startdate, DateTime? enddate)
        {
            IQueryable<SaleControl> query = ClientContext.SaleControls;
            if (startdate.HasValue)
            {
                DateTime start = startdate.Value.Date;
                query = query.Where(d => d.SaleDate.HasValue && d.SaleDate.Value.Date >= start);
            }
            if (enddate.HasValue)
            {
                DateTime end = enddate.Value.Date;
                query = query.Where(d => d.SaleDate.HasValue && d.SaleDate.Value.Date <= end);
            }

            var headers = query.OrderBy(d => d.Invoice).ToList();
            var result = new List<SalesControlEntity>();
            if (headers.Count == 0)
            {
                return result;
            }

            var numbers = headers.Select(d => d.Invoice).Distinct().ToList();
            var detailsByInvoice = GetSaleDetailsByInvoiceNumbers(numbers).ToLookup(d => d.Invoice);
            var paysByInvoice = GetSalePaysByInvoiceNumbers(numbers).ToLookup(d => d.Invoice);

            foreach (var header in headers)
            {
                var sale = ToSalesControlEntity(header);
                var details = detailsByInvoice[header.Invoice].ToList();
                var pays = paysByInvoice[header.Invoice].ToList();
                sale.SaleDetails = details.Count > 0 ? SaleDetailList(details) : null;
                sale.SalePayEntity = pays.Count > 0 ? SalePayDetailsList(pays) : null;
                result.Add(sale);
            }
            return result;
        }

        /// <summary>
        /// Lines of the invoice whose product is sold through e-pay (its product group is e-pay
        /// enabled, as InventoryDataManager.IsEpayIntegrated tells). Empty when there are none.
        /// </summary>
        private List<SaleDetails> GetEpaySaleDetails(int number)
        {
            return (from d in ClientContext.SaleDetails
                    join a in ClientContext.AccTypeLists on d.AccBarcode equals a.AccBarcode
                    join g in ClientContext.RefProductGroups on a.ProdGroupId equals g.ProdGroup
                    where d.Invoice == number && g.EpayEnabled == true && a.Cat0 == g.Cat0 && a.Gst == g.GST
                    select d).ToList();
        }

        #endregion

        #region Sync

        /// <summary>
        /// Sale headers (without lines or payments) whose LastUpdated is at or after the cutoff.
        /// Null, not an empty list, when none changed.
        /// </summary>
        private IList<SalesControlEntity> GetSaleHeaderByLastupdated(DateTime lastmodifieddatetime)
        {
            var headers = ClientContext.SaleControls.Where(saleheader => saleheader.LastUpdated >= lastmodifieddatetime).ToList();
            if (headers.Count == 0)
            {
                return null;
            }
            return headers.Select(ToSalesControlEntity).ToList();
        }

        /// <summary>
        /// Sale headers (without lines or payments) whose ModifiedDateUTC, read as universal
        /// time, is at or after the cutoff. Null, not an empty list, when none changed.
        /// </summary>
        private IList<SalesControlEntity> GetSaleHeaderByLastupdatedUTC(DateTimeOffset lastmodifieddatetimeUTC)
        {
            var headers = ClientContext.SaleControls.Where(saleheader => new DateTimeOffset(saleheader.ModifiedDateUTC.Year, saleheader.ModifiedDateUTC.Month, saleheader.ModifiedDateUTC.Day
                            , saleheader.ModifiedDateUTC.Hour, saleheader.ModifiedDateUTC.Minute, saleheader.ModifiedDateUTC.Second, saleheader.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= lastmodifieddatetimeUTC).ToList();
            if (headers.Count == 0)
            {
                return null;
            }
            return headers.Select(ToSalesControlEntity).ToList();
        }

        #endregion

        #region Mapping

        /// <summary>
        /// The invoice's header with its customer (when it has one) and receipt resource. Null
        /// when the text is not a number or no invoice has it.
        /// </summary>
        private SalesControlEntity GetSalesControlEntityByInvoiceNumber(string invoicenumber)
        {
            int number;
            if (!int.TryParse(invoicenumber, out number))
            {
                return null;
            }
            var header = ClientContext.SaleControls.Where(SaleControl.InvoiceNumberIs(number)).SingleOrDefault();
            if (header == null)
            {
                return null;
            }

            var sale = ToSalesControlEntity(header);
            if (header.CustomerId > 0)
            {
                var customer = ClientContext.Customers.Where(CustomersPredicate.IdIs(header.CustomerId)).SingleOrDefault();
                sale.Customer = customer == null ? null : ToCustomerEntity(customer);
            }
            sale.SalesResourceInformation = GetSalesResourceDetails(header.ResourceCategory, header.ResourceType);
            return sale;
        }

        /// <summary>
        /// Header fields only. BranchCode becomes text; TotalDiscount and TotalTaxAmount come from
        /// TotalDiscountAmount and TotalTaxAmount.
        /// </summary>
        private static SalesControlEntity ToSalesControlEntity(SaleControl header)
        {
            return new SalesControlEntity
            {
                BranchCode = header.BranchCode.ToString(),
                Code = header.Code,
                RecMasterCode = header.RecMasterCode,
                Tillid = header.Tillid,
                CreatedBy = header.CreatedBy,
                InternalRef = header.InternalRef,
                Invoice = header.Invoice,
                IsSaleExtracted = header.IsSaleExtracted,
                NotesInv = header.NotesInv,
                OrderNo = header.OrderNo,
                PromoType = header.PromoType,
                SaleDate = header.SaleDate,
                SaleInd = header.SaleInd,
                SaleLocation = header.SaleLocation,
                SalesRep = header.SalesRep,
                TotalSalePrice = header.TotalSalePrice,
                TotalPaymentAmount = header.TotalPaymentAmount,
                TotalDiscount = header.TotalDiscountAmount,
                TotalTaxAmount = header.TotalTaxAmount,
                InvStatus = header.InvStatus,
                InvoiceDeliveryStatus = header.InvoiceDeliveryStatus,
                InvoiceDeliveryDate = header.InvoiceDeliveryDate,
                LastUpdated = header.LastUpdated
            };
        }

        /// <summary>
        /// The reverse of the customer fields the sale entry saves (Name/Surname, Sub, ModifiedDate).
        /// </summary>
        private static CustomerEntity ToCustomerEntity(Customers customer)
        {
            return new CustomerEntity
            {
                Code = customer.Code,
                FirstName = customer.Name,
                LastName = customer.Surname,
                CoEmail = customer.CoEmail,
                CoName = customer.CoName,
                Inactive = customer.Inactive,
                OnAccount = customer.OnAccount,
                PCode = customer.PCode,
                TradingAs = customer.TradingAs,
                Add = customer.Add,
                Add1 = customer.Add1,
                Add2 = customer.Add2,
                Suburb = customer.Sub,
                State = customer.State,
                Country = customer.Country,
                CustMob = customer.CustMob,
                PhHome = customer.PhHome,
                PhWork = customer.PhWork,
                Notes = customer.Notes,
                DateCreated = customer.DateCreated,
                DateModified = customer.ModifiedDate
            };
        }

        #endregion
    }
}
