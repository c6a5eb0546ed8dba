/*
 * Maps sale payment rows for LINQ to SQL. With no table name given, the table takes the class
 * name. Each payment links lazily to its till and its pay type through EntityRef associations.
 * Delete removes a row via the inherited ClientContext. The extension methods turn rows into
 * InvoicePayment objects, loading the pay type records for a whole list in one query.
 */
namespace ValsaVex.Sales.Data
{
    using System;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using ValsaVex.Db;
    using ValsaVex.Maintenance.Data;
    using Db;

    [Table]
    public class SalePay : DataManager
    {
        [Column(Name = "ID", IsPrimaryKey = true,
            IsDbGenerated = true, UpdateCheck = UpdateCheck.WhenChanged)]
        public int Id { get; set; }

        [Column(DbType = "tinyint NOT NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public byte SeqNo { get; set; }

        [Column(DbType = "int NOT NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public int Invoice { get; set; }

        [Column(DbType = "datetime NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public DateTime? DatePaid { get; set; }

        [Column(DbType = "nvarchar(50) NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public string SaleLocation { get; set; }

        [Column(DbType = "money NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public decimal PayAmt { get; set; }

        [Column(DbType = "nvarchar(50) NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public string PayType { get; set; }

        [Column(DbType = "smallint NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public short? TillId { get; set; }

        [Column(DbType = "int NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public int? IsPayExtracted { get; set; }

        [Column(DbType = "varchar(200) NULL", UpdateCheck =
            UpdateCheck.WhenChanged)]
        public string SaleAdjInvoice { get; set; }

        /// <summary>
        /// The till is loaded on first access of Tills by matching TillId to Tills.Id. A null
        /// TillId gives no till.
        /// </summary>
        private EntityRef<Tills> tills;
        [Association(Storage = "tills", ThisKey = "TillId",
            OtherKey = "Id")]
        public Tills Tills
        {
            get
            {
                return tills.Entity;
            }
            set
            {
                tills.Entity = value;
            }
        }

        [Column(Name = "Tender",
            DbType = "decimal(19, 2) NOT NULL DEFAULT (0)",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public decimal Tender { get; set; }


        /// <summary>
        /// The property name is Referenace but the column is Reference. Queries use the property
        /// name and SQL uses the column name.
        /// </summary>
        [Column(Name = "Reference",
            DbType = "nvarchar(50) NOT NULL DEFAULT ('')",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public string Referenace { get; set; }

        [Column(Name = "Months",
            DbType = "smallint NOT NULL DEFAULT(0)",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public short Months { get; set; }

        [Column(Name = "Fee", DbType =
            "decimal(19, 2) NOT NULL DEFAULT(0)",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public decimal Fee { get; set; }

        [Column(Name = "RecDate", DbType = "datetime NULL",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public DateTime? ReconciledDate { get; set; }


        [Column(Name = "DpsTxnRef",
            DbType = "varchar(16) NULL",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public string DPSTextReferenace { get; set; }

        [Column(Name = "CreditPayment",
            DbType = "bit NOT NULL DEFAULT(0)",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public bool CreditPayment { get; set; }

        private EntityRef<PayTypes> payTypes;
        /// <summary>
        /// Joins on the pay type name string, not a numeric key, so PayType must match
        /// PayTypes.PayType exactly.
        /// </summary>
        [Association(Storage = "payTypes", ThisKey = "PayType",
            OtherKey = "PayType")]
        public PayTypes PayTypes
        {
            get
            {
                return payTypes.Entity;
            }
            set
            {
                payTypes.Entity = value;
            }
        }

        [Column(Name = "RecMasterCode",
        DbType = "int NOT NULL DEFAULT(0)",
        UpdateCheck = UpdateCheck.WhenChanged)]
        public int ReconcileMasterRecord { get; set; }

        [Column(Name = "PaymentGatewayProviderId", DbType =
            "int NULL DEFAULT(0)",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public int PaymentProviderId { get; set; }


        [Column(Name = "PaymentGatewayTxnRef",
            DbType = "nvarchar(max) NULL",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public string PaymentGatewayTaxReferenace { get; set; }

        [Column(Name = "Createddate", DbType = "datetime not null default(getdate())",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public DateTime? Createddate { get; set; }

        [Column(Name = "LastUpdated", DbType = "datetime  NULL",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public DateTime? LastUpdated { get; set; }

        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())",
            UpdateCheck = UpdateCheck.WhenChanged)]
        public DateTimeOffset ModifiedDateUTC { get; set; }

        [Column(Name = "creditcardlastdigits",
            DbType = "nvarchar(max) NULL",
            CanBeNull = true,
            UpdateCheck = UpdateCheck.WhenChanged)]
        public string CreditCardLastDigits { get; set; }

        [Column(Name = "paymentreceipttext",
               DbType = "nvarchar(max) null",
               CanBeNull = true, UpdateCheck = UpdateCheck.WhenChanged)]
        public string PaymentReceiptText { get; set; }

        [Column(Name = "paystatus",
              DbType = "int not null default(0) ",
              UpdateCheck = UpdateCheck.WhenChanged)]
        public int PaymentStatus { get; set; }

        public void Delete()
        {
            CpContext dc = ClientContext;
            // Attaching as unmodified (false) lets a detached instance be deleted by its key
            // without loading it first.
            dc.SalePays.Attach(this, false);
            dc.SalePays.DeleteOnSubmit(this);
            dc.SubmitChanges();
        }

    }
    public static class SalePayExtensionMethods
    {
        /// <summary>
        /// A null row gives a null payment rather than an exception. payTypeData, when given, is
        /// passed on to InvoicePayment.Parse.
        /// </summary>
        public static InvoicePayment ToPayment(this SalePay data,System.Collections.Generic.IList<PayTypes> payTypeData = null)
        {
            if (data == null)
            {
                return null;
            }
            return InvoicePayment.Parse(data,payTypeData);
        }
        /// <summary>
        /// A null list gives null, and an empty list gives an empty result without touching the
        /// database. Otherwise the output has one payment per input row, in input order.
        /// </summary>
        public static System.Collections.Generic.List<InvoicePayment> ToPaymentList(this System.Collections.Generic.List<SalePay> data)
        {
            if (data == null)
            {
                return null;
            }
            System.Collections.Generic.List<InvoicePayment> result = new System.Collections.Generic.List<InvoicePayment>();

            if (data.Count == 0)
            {
                return result;
            }
            // Collects each distinct pay type name once. For example, rows paid Cash, Card, Cash
            // give two names, so the lookup below fetches only those two.
            System.Collections.Generic.List<string> payTypeNames = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(data, SalePaySelector.GetName().Compile())));
            // One query loads all needed pay types, run on the first row's context, and the result
            // is shared by every conversion in the loop.
            System.Collections.Generic.List<PayTypes> payTypeData = System.Linq.Enumerable.ToList(System.Linq.Queryable.Where(data[0].ClientContext.PayType, PayTypesPredicate.NamesAre(payTypeNames)));
            int length = data.Count;

            for (int i = 0; i < length; i++)
            {
                InvoicePayment payment = ToPayment(data[i],payTypeData);
                result.Add(payment);
            }
            return result;
        }
    }
}
