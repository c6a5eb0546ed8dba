using System;
using System.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace ValsaVex.Sales.Data
{
    #region SalesBasicView

    // --- [Reporting].[Salesbasicview]
    [Table(Name = "[Reporting].[Salesbasicview]")]
    public class SalesBasicView : DataManager
    {
        /// <summary>
        /// No column in this mapping is marked IsPrimaryKey, so LINQ to SQL cannot update or delete
        /// these rows through SubmitChanges. UpdateCheck.Never keeps each column out of the WHERE
        /// clause that checks original values.
        /// </summary>
        [Column(Name = "Invoice", DbType = "VARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string Invoice { get; set; }

        [Column(Name = "GST", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal GST { get; set; }

        [Column(Name = "SalesTax", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal SalesTax { get; set; }

        [Column(Name = "SalePrice", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal SalePrice { get; set; }

        [Column(Name = "PlanType", DbType = "NVARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string PlanType { get; set; }

        /// <summary>
        /// TINYINT maps to byte, so the period must fit in 0 to 255.
        /// </summary>
        [Column(Name = "ContractPeriod", DbType = "TINYINT NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public byte ContractPeriod { get; set; }

        [Column(Name = "ConnectRef", DbType = "NVARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string ConnectRef { get; set; }

        [Column(Name = "AccSerial", DbType = "NVARCHAR(MAX) NULL", UpdateCheck = UpdateCheck.Never)]
        public string AccSerial { get; set; }

        [Column(Name = "MOB", DbType = "NVARCHAR(MAX) NULL", UpdateCheck = UpdateCheck.Never)]
        public string MOB { get; set; }

        [Column(Name = "Notes", DbType = "VARCHAR(MAX) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Notes { get; set; }

        [Column(Name = "COMMISSION", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal COMMISSION { get; set; }

        [Column(Name = "REBATE", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal REBATE { get; set; }

        [Column(Name = "PlanCat", DbType = "NVARCHAR(MAX) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string PlanCat { get; set; }

        /// <summary>
        /// The date is held as text of at most eight characters, so ordering or range tests on it
        /// compare strings, not dates. The same applies to ActiveDate and ContractEnds.
        /// </summary>
        [Column(Name = "PAIDDATE", DbType = "VARCHAR(8) NULL", UpdateCheck = UpdateCheck.Never)]
        public string PAIDDATE { get; set; }

        [Column(Name = "Bonus1", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal Bonus1 { get; set; }

        [Column(Name = "Bonus2", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal Bonus2 { get; set; }

        [Column(Name = "ActiveDate", DbType = "VARCHAR(8) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ActiveDate { get; set; }

        [Column(Name = "ContractEnds", DbType = "VARCHAR(8) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ContractEnds { get; set; }

        [Column(Name = "ProdRfndStkId", DbType = "INT NULL", UpdateCheck = UpdateCheck.Never)]
        public int? ProdRfndStkId { get; set; }

        [Column(Name = "RfndInvoice", DbType = "INT NULL", UpdateCheck = UpdateCheck.Never)]
        public int? RfndInvoice { get; set; }

        [Column(Name = "ListedPrice", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal ListedPrice { get; set; }

        [Column(Name = "AMT_REC", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal AMT_REC { get; set; }

        [Column(Name = "PurchPrice", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal PurchPrice { get; set; }

        [Column(Name = "REPCOMMAMT", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal REPCOMMAMT { get; set; }

        [Column(Name = "RepPayAmt", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal RepPayAmt { get; set; }

        [Column(Name = "AccDesc", DbType = "NVARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string AccDesc { get; set; }

        [Column(Name = "PhoneType", DbType = "NVARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string PhoneType { get; set; }

        [Column(Name = "Color", DbType = "NVARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string Color { get; set; }

        [Column(Name = "AccBarcode", DbType = "NVARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string AccBarcode { get; set; }

        [Column(Name = "IMEI", DbType = "NVARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string IMEI { get; set; }

        [Column(Name = "SIM", DbType = "NVARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string SIM { get; set; }

        [Column(Name = "AccSale", DbType = "bit not null", UpdateCheck = UpdateCheck.Never)]
        public bool AccSale { get; set; }

        [Column(Name = "AddDedAmt1", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal AddDedAmt1 { get; set; }

        [Column(Name = "AddDedDesc1", DbType = "NVARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string AddDedDesc1 { get; set; }

        [Column(Name = "AddDedRev1", DbType = "bit not null", UpdateCheck = UpdateCheck.Never)]
        public bool AddDedRev1 { get; set; }

        [Column(Name = "AddDedAmt2", DbType = "money NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal AddDedAmt2 { get; set; }

        [Column(Name = "AddDedDesc2", DbType = "NVARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string AddDedDesc2 { get; set; }

        [Column(Name = "AddDedRev2", DbType = "BIT NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool AddDedRev2 { get; set; }

        [Column(Name = "AddDedAmt3", DbType = "MONEY NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public decimal AddDedAmt3 { get; set; }

        [Column(Name = "AddDedDesc3", DbType = "NVARCHAR(MAX)", UpdateCheck = UpdateCheck.Never)]
        public string AddDedDesc3 { get; set; }

        [Column(Name = "AddDedRev3", DbType = "BIT NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool AddDedRev3 { get; set; }

        [Column(Name = "SaleDate", DbType = "SMALLDATETIME NULL", UpdateCheck = UpdateCheck.Never)]
        public DateTime? SaleDate { get; set; }

    }


    public static class SalesBasicViewPredicate
    {
        //******
        // Description : This query is used for get the data filtered using SalesDate as Date Greater Or Equal
        //Request -> <<saledate>> Sales Date
        //Response ->  Data Collection filtered using SalesDate as Date Greater Or Equal
        //*********
        public static Expression<Func<SalesBasicView, bool>> IsSalesDateGreater(DateTime saledate)
        {
            // The HasValue guard leaves out rows with no sale date. The boundary is inclusive, but
            // SMALLDATETIME holds whole minutes, so a stored 09:30 is below a saledate of 09:30:30
            // and is not matched.
            return o => o.SaleDate.HasValue && o.SaleDate.Value >= saledate;
        }
    }
    #endregion  SalesBasicView

    #region SalesComboHeader

    // --- tblSaleComboHeader
    [Table(Name = "tblSaleComboHeader")]
    public class SalesComboHeader
    {
        /// <summary>
        /// The database assigns the value on insert. A value set before SubmitChanges is not
        /// written, and the generated one is read back afterwards.
        /// </summary>
        [Column(Name = "code", DbType = "INT IDENTITY(1,1) NOT NULL PRIMARY KEY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Code { get; set; }

        [Column(Name = "saledetailcode", DbType = "INT NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int SaleDetailCode { get; set; }

        [Column(Name = "invoicenumber", DbType = "NVARCHAR(MAX) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string InvoiceNumber { get; set; }

        [Column(Name = "itemparentbarcode", DbType = "NVARCHAR(max) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string ItemParentBarCode { get; set; }

        [Column(Name = "itembarcode", DbType = "varchar(max) NULL", UpdateCheck = UpdateCheck.Never)]
        public string ItemBarcode { get; set; }

        /// <summary>
        /// DECIMAL(9,2) holds at most 9,999,999.99, and the database rounds any further decimals to
        /// two places. The DEFAULT(0) is not used because the property value is always sent.
        /// </summary>
        [Column(Name = "retailprice", DbType = "DECIMAL(9,2) NOT NULL DEFAULT(0)", UpdateCheck = UpdateCheck.Never)]
        public decimal RetailPrice { get; set; }

        [Column(Name = "taxamount", DbType = "DECIMAL(9,2) NOT NULL DEFAULT(0)", UpdateCheck = UpdateCheck.Never)]
        public decimal TaxAmount { get; set; }

        [Column(Name = "parentsegmentcode", DbType = "INT NOT NULL DEFAULT(0)", UpdateCheck = UpdateCheck.Never)]
        public int SegmentCode { get; set; }
    }

    public static class SalesComboHeaderPredicate
    {
        //******
        // Description : This query is used for get the data using the invoice number
        //Request -> <<invoicenumber>> Invoice Number
        //Response -> Data Collection filtered using the invoice number
        //*********
        public static Expression<Func<SalesComboHeader, bool>> IsInvoice(int invoicenumber)
        {
            // InvoiceNumber is text in this table, so the match is exact string equality with the
            // integer's digits. A stored "0123" or " 123" does not match 123.
            return i => i.InvoiceNumber == invoicenumber.ToString();
        }

        //******
        // Description : This query is used for get the data filtered using the SaleCode as Sale Detail Code
        //Request -> <<salecode>> Sale Code
        //Response -> Data Collection filtered using the SaleCode as Sale Detail Code
        //*********
        public static Expression<Func<SalesComboHeader, bool>> IsSaleCode(int salecode)
        {
            return l => l.SaleDetailCode == salecode;
        }
    }
    #endregion SalesComboHeader


    #region SalesSubDetails
    // --- [tblsalesubdetails]
    [Table(Name = "tblsalesubdetails")]
    public class SalesSubDetails : DataManager, ICloneable
    {
        /// <summary>
        /// The database assigns the value on insert and it is read back after SubmitChanges. This
        /// makes it unique per row.
        /// </summary>
        [Column(Name = "code", DbType = "int primary key not null identity(1,1)", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Code { get; set; }

        [Column(Name = "saledetailcode", DbType = "int not null", UpdateCheck = UpdateCheck.Never)]
        public int SaleDetailCode { get; set; }

        [Column(Name = "invoicenumber", DbType = "int not null", UpdateCheck = UpdateCheck.Never)]
        public int InvoiceNumber { get; set; }

        [Column(Name = "productbarcode", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string ProductBarcode { get; set; }

        [Column(Name = "productitemname", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string ProductItemName { get; set; }

        [Column(Name = "productgroupname", DbType = "nvarchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string ProductGroupName { get; set; }

        /// <summary>
        /// The database stores two decimal places, so 10.005 is rounded on write.
        /// </summary>
        [Column(Name = "saleprice", DbType = "decimal(19, 2) NOT NULL DEFAULT (0)", UpdateCheck = UpdateCheck.Never)]
        public decimal SalePrice { get; set; }

        [Column(Name = "productgst", DbType = "decimal(19, 2) NOT NULL DEFAULT (0)", UpdateCheck = UpdateCheck.Never)]
        public decimal ProductGST { get; set; }

        /// <summary>
        /// The default('') is not used on insert, so a null string here is sent as NULL and
        /// rejected by NOT NULL. The same holds for ItemType and CreatedBy.
        /// </summary>
        [Column(Name = "ItemStatus", DbType = "nvarchar(max) not null default('')", UpdateCheck = UpdateCheck.Never)]
        public string ItemStatus { get; set; }

        [Column(Name = "ItemType", DbType = "nvarchar(max) not null default('')", UpdateCheck = UpdateCheck.Never)]
        public string ItemType { get; set; }

        [Column(Name = "createdby", DbType = "nvarchar(max)  NOT NULL default('')", UpdateCheck = UpdateCheck.Never)]
        public string CreatedBy { get; set; }

        /// <summary>
        /// The SQL default is never applied, because LINQ to SQL sends every mapped non-generated
        /// column on insert. An unset DateTime is 0001-01-01, which is below the SQL datetime range
        /// starting in 1753, so the insert fails unless this is set.
        /// </summary>
        [Column(Name = "createddate", DbType = "datetime  not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public DateTime CreatedDate { get; set; }

        [Column(Name = "lastupdated", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public DateTime? LastUpdated { get; set; }

        /// <summary>
        /// The GETUTCDATE() default is never applied either. The inserted value is whatever the
        /// property holds, which is 0001-01-01 +00:00 if left unset.
        /// </summary>
        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTimeOffset ModifiedDateUTC { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    public static class SalesSubDetailsPredicate
    {
        //******
        // Description : This query is used for get the data filtered using the code as Code
        //Request -> <<code>> Sales Code
        //Response -> Data Collection filtered using the code as Code
        //*********
        public static Expression<Func<SalesSubDetails, bool>> IsCodeExists(int code)
        {
            // Code is the primary key, so this matches at most one row.
            return i => i.Code == code;
        }

        //******
        // Description : This query is used for get the data filtered using the invoice number as Invoice Number
        //Request -> <<invoicenumber>> Invoice Number
        //Response -> Data Collection filtered using the invoice number as Invoice Number
        //*********
        public static Expression<Func<SalesSubDetails, bool>> IsInvoiceExists(int invoicenumber)
        {
            return l => l.InvoiceNumber == invoicenumber;
        }

        //******
        // Description : This query is used for get the data filtered using the DetailCode as Sales Detail Code 
        //Request -> <<detailcode>> Detail Code
        //Response -> Data Collection filtered using the DetailCode as Sales Detail Code
        //*********
        public static Expression<Func<SalesSubDetails, bool>> IsDetailCodeExists(int detailcode)
        {
            return v => v.SaleDetailCode == detailcode;
        }

        //******
        // Description : This query is used for get the data filtered using Detail Codes as Sales Detail Code
        //Request -> <<detailcodelist>> Detail Code List
        //Response -> Data Collection filtered using Detail Codes as Sales Detail Code
        //*********
        public static Expression<Func<SalesSubDetails, bool>> IsDetailCodesExists(List<int> detailcodelist)
        {
            // Contains becomes a SQL IN list with one command parameter per value. SQL Server
            // allows about 2100 parameters per command, so very long lists fail. An empty list
            // matches no rows.
            return o => detailcodelist.Contains(o.SaleDetailCode);
        }

        //******
        // Description : This query is true if a Sub detail has Detail Code and its Invoice Number as Invoice in the input otherwise it is false
        //Request -> <<invoice>> Invoice, <<detailcode>> Detail Code
        //Response -> True or false
        //*********
        public static Expression<Func<SalesSubDetails, bool>> IsInvoiceandDetailCodeExists(int invoice, int detailcode)
        {
            // Both the detail code and the invoice must match, so a detail code reused under
            // another invoice is not returned.
            return c => c.SaleDetailCode == detailcode && c.InvoiceNumber == invoice;
        }

        //******
        // Description : This query is used for get the data filtered using Last updated as Date Greater Or Equal
        //Request -> <<lastupdateddate>> Last Updated date
        //Response -> Data Collection filtered using Last updated as Date Greater Or Equal
        //*********
        public static Expression<Func<SalesSubDetails, bool>> IsLastupdatedGreater(DateTime lastupdateddate)
        {
            // When translated to SQL, a null LastUpdated makes the comparison unknown, so such
            // rows never match. The boundary is inclusive.
            return g => g.LastUpdated.Value >= lastupdateddate;
        }

        //******
        // Description : This query is used for checking the ModifiedDate is Greater Than or Equal to the date passed
        //Request -> <<systemactondateutc>> System Action Date
        //Response -> Returns true or false
        //*********
        public static Expression<Func<SalesSubDetails, bool>> isCreatedDateGreaterUTC(DateTimeOffset systemactondateutc)
        {
            // The stored value's date and clock fields are rebuilt with a zero offset, so its own
            // offset is dropped and anything below a millisecond is cut. For example,
            // 10:00:00.1234567 stored at +02:00 is compared as 10:00:00.123 at +00:00.
            return i => new DateTimeOffset(i.ModifiedDateUTC.Year, i.ModifiedDateUTC.Month, i.ModifiedDateUTC.Day, i.ModifiedDateUTC.Hour, i.ModifiedDateUTC.Minute, i.ModifiedDateUTC.Second, i.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= systemactondateutc;
        }
    }
    #endregion  SalesSubDetails
}
