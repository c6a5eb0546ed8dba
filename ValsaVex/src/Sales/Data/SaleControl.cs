/*
 * Maps the SaleControl table onto an entity that LINQ to SQL tracks through ClientContext, with
 * links to its customer and to the detail and payment rows that share its invoice number. Static
 * methods return expression trees, either filters or projections, that callers pass to Where or
 * Select so they run as SQL. Save and Delete check whether the context already tracks the object,
 * attach or insert it as needed, and submit at once, so each call is its own round trip. Extension
 * methods turn loaded rows into Invoice objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using System.Linq.Expressions;
using ValsaVex.CardFile.Data;
using ValsaVex.Db;

namespace ValsaVex.Sales.Data
{
    [Table]
    public class SaleControl : DataManager
    {
        /// <summary>
        /// Every column uses UpdateCheck.Never, so updates send no original values for concurrency
        /// checks. This is also what lets Save attach a detached object as modified without a
        /// version column.
        /// </summary>
        [Column(DbType = "smallint NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public short BranchCode { get; set; }

        /// <summary>
        /// The database generates this key on insert, and Save treats a value of zero or less as a
        /// row not yet stored.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Code { get; set; }

        [Column(DbType = "nvarchar(8) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string CreatedBy { get; set; }

        [Column(Name = "CustomerID", DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int CustomerId { get; set; }

        /// <summary>
        /// Backing store named by the Customer association; LINQ to SQL fills it, and the class
        /// never assigns it.
        /// </summary>
        private EntityRef<Customers> customerRef;

        [Column(DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string InternalRef { get; set; }

        [Column(DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int Invoice { get; set; }

        [Column(DbType = "int NULL", UpdateCheck = UpdateCheck.Never)]
        public int? IsSaleExtracted { get; set; }

        [Column(DbType = "nvarchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string NotesInv { get; set; }

        [Column(DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string OrderNo { get; set; }

        [Column(DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string PromoType { get; set; }

        [Column(Name = "SALEDATE", DbType = "smalldatetime NULL", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public DateTime? SaleDate { get; set; }

        [Column(DbType = "char(2) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SaleInd { get; set; }

        [Column(DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string SaleLocation { get; set; }

        [Column(Name = "SALESREP", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SalesRep { get; set; }

        /// <summary>
        /// IsOutstanding compares this with TotalPaymentAmount to pick out unpaid invoices.
        /// </summary>
        [Column(Name = "totSalePrice", UpdateCheck = UpdateCheck.Never)]
        public decimal TotalSalePrice { get; set; }

        [Column(Name = "totPayAmt", UpdateCheck = UpdateCheck.Never)]
        public decimal TotalPaymentAmount { get; set; }

        [Column(DbType = "smallint NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public short InvStatus { get; set; }

        [Column(Name = "LastUpdated", DbType = "DATETIME  DEFAULT (NULL) NULL", CanBeNull = true, UpdateCheck = UpdateCheck.Never)]
        public DateTime? LastUpdated { get; set; }

        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }

        [Column(Name = "ResourceType", DbType = "varchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ResourceType { get; set; }

        [Column(Name = "ResourceCategory", DbType = "varchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ResourceCategory { get; set; }

        [Column(Name = "RecMasterCode", DbType = "int not null default(0)", UpdateCheck = UpdateCheck.Never)]
        public int RecMasterCode { get; set; }

        [Column(Name = "Tillid", DbType = "int not null default(0)", UpdateCheck = UpdateCheck.Never)]
        public int Tillid { get; set; }

        [Column(Name = "TotalDiscountAmount", DbType = "decimal(19, 2) NOT NULL DEFAULT (0)", UpdateCheck = UpdateCheck.Never)]
        public decimal TotalDiscountAmount { get; set; }

        [Column(Name = "TotalTaxAmount", DbType = "decimal(19, 2) NOT NULL DEFAULT (0)", UpdateCheck = UpdateCheck.Never)]
        public decimal TotalTaxAmount { get; set; }

        [Column(Name = "deliverystatus", DbType = "int default(0) not null ", UpdateCheck = UpdateCheck.Never)]
        public int InvoiceDeliveryStatus { get; set; }

        [Column(Name ="deliverydate",DbType="datetime default(null) null",UpdateCheck = UpdateCheck.Never)]
        public DateTime? InvoiceDeliveryDate { get; set; }


        /// <summary>
        /// Joins CustomerId here to Code on Customers and returns whatever entity the reference
        /// currently holds.
        /// </summary>
        [System.Data.Linq.Mapping.Association(ThisKey = "CustomerId", OtherKey = "Code", Storage = "customerRef")]
        public Customers Customer
        {
            get { return customerRef.Entity; }
        }

        /// <summary>
        /// Detail rows join on Invoice rather than on the Code key. The set is created with the
        /// object, so a new unsaved sale returns an empty list rather than null.
        /// </summary>
        [System.Data.Linq.Mapping.Association(Storage = "saleDetailsSet", OtherKey = "Invoice", ThisKey = "Invoice")]
        public IList<SaleDetails> SaleDetails
        {
            get { return this.saleDetailsSet; }
        }

        private EntitySet<SaleDetails> saleDetailsSet = new EntitySet<SaleDetails>();

        /// <summary>
        /// Payments link by invoice number in the same way as the detail rows.
        /// </summary>
        [System.Data.Linq.Mapping.Association(Storage = "salepayset", OtherKey = "Invoice", ThisKey = "Invoice")]
        public IList<SalePay> SalePay
        {
            get { return this.salepayset; }
        }

        private EntitySet<SalePay> salepayset = new EntitySet<SalePay>();

        public static Expression<Func<SaleControl, bool>> BranchCodeIs(int code)
        {
            return d => d.BranchCode.Equals(code);
        }

        /// <summary>
        /// Trims and lowercases the name once in memory, and the column inside the query. So " Main
        /// " matches a stored "MAIN  ". A null name is passed through unchanged.
        /// </summary>
        public static Expression<Func<SaleControl, bool>> BranchNameIs(string name)
        {
            if (name != null)
            {
                name = name.Trim().ToLower();
            }

            return d => d.SaleLocation.Trim().ToLower().Equals(name);
        }

        /// <summary>
        /// The local ids translate into an IN list, and an empty sequence matches no sale.
        /// </summary>
        public static Expression<Func<SaleControl, bool>> CustomerIdsAre(IEnumerable<int> ids)
        {
            return d => ids.Contains(d.CustomerId);
        }

        /// <summary>
        /// Only a positive CustomerId passes, so rows holding 0 or a negative id are excluded.
        /// </summary>
        public static Expression<Func<SaleControl, bool>> CustomerIdExists()
        {
            return d => d.CustomerId > 0;
        }

        /// <summary>
        /// This and the next two are projections for Select, fetching only the customer id, the key
        /// or the invoice number.
        /// </summary>
        public static Expression<Func<SaleControl, int>> GetCustomerId()
        {
            return d => d.CustomerId;
        }

        public static Expression<Func<SaleControl, int>> GetId()
        {
            return d => d.Code;
        }

        public static Expression<Func<SaleControl, int>> GetInvoiceNumber()
        {
            return d => d.Invoice;
        }

        /// <summary>
        /// Rows whose IsSaleExtracted is null fail this filter whatever value is asked for.
        /// </summary>
        public static Expression<Func<SaleControl, bool>> ExtractStatusIs(int value)
        {
            return d => d.IsSaleExtracted.HasValue && d.IsSaleExtracted.Value == value;
        }

        public static Expression<Func<SaleControl, bool>> InvoiceNumberIs(int invoice)
        {
            return d => d.Invoice.Equals(invoice);
        }

        /// <summary>
        /// Translates to NOT IN over the local numbers, and with an empty sequence every sale
        /// passes.
        /// </summary>
        public static Expression<Func<SaleControl, bool>> InvoiceNumbersNot(IEnumerable<int> numbers)
        {
            return d => !numbers.Contains(d.Invoice);
        }

        /// <summary>
        /// True when less has been paid than charged. With a price of 100, a payment of 40 is
        /// outstanding, while 100 or 120 is not.
        /// </summary>
        public static Expression<Func<SaleControl, bool>> IsOutstanding()
        {
            return d => d.TotalPaymentAmount < d.TotalSalePrice;
        }

        public void Delete()
        {
            var ctx = ClientContext;

            // DeleteOnSubmit throws on an object this context does not track, so such an object is
            // attached first. The Any query skips attaching when no row has this Code.
            if (ctx.SaleControls.GetOriginalEntityState(this) == null && ctx.SaleControls.Any(d => d.Code.Equals(Code)))
            {
                ctx.SaleControls.Attach(this);
            }

            ctx.SaleControls.DeleteOnSubmit(this);
            ctx.SubmitChanges();
        }

        public void Save()
        {
            var ctx = ClientContext;

            // A Code of zero or less means the row was never stored, so it is inserted and the
            // database fills in Code.
            if (Code <= 0)
            {
                ctx.SaleControls.InsertOnSubmit(this);
            }
            else if (ctx.SaleControls.GetOriginalEntityState(this) == null)
            {
                // An untracked object whose Code exists is attached as modified, so every column
                // is written. Otherwise it is inserted with its current values.
                if (ctx.SaleControls.Any(d => d.Code.Equals(Code)))
                {
                    ctx.SaleControls.Attach(this, true);
                }
                else
                {
                    ctx.SaleControls.InsertOnSubmit(this);
                }
            }

            // Runs in every case. For an object the context already tracks, nothing is queued
            // above, and this flushes its tracked changes.
            ctx.SubmitChanges();
        }
    }

    public static class SaleControlsExtensionMethods
    {
        /// <summary>
        /// Returns null for a null list. Otherwise it returns a new list with one Invoice per sale,
        /// in the same order, each built by SaleControlSelector.CreateInvoice.
        /// </summary>
        public static IList<Invoice> ToInvoices(this IList<SaleControl> data)
        {
            return data == null ? null : data.Select(SaleControlSelector.CreateInvoice).ToList();
        }

        /// <summary>
        /// Single-row form of ToInvoices, with the same null handling.
        /// </summary>
        public static Invoice ToInvoice(this SaleControl data)
        {
            return data == null ? null : SaleControlSelector.CreateInvoice(data);
        }
    }
}
