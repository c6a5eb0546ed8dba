/*
 * Maps several SQL Server tables to classes through LINQ to SQL attributes, and pairs every entity
 * except ProductItem with static methods that return predicate expression trees. Callers hand
 * those expressions to a DataContext table's Where or OrderBy, so the comparisons are translated
 * to SQL and not run in memory. Each entity's primary key is an identity column filled in by the
 * database, and every non-key column is marked UpdateCheck.Never. PlanTemplate seeds its own
 * defaults in its constructor, while the other entities start with language defaults and leave
 * required columns to the caller.
 */
using System;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.Data.Linq.SqlClient;
using System.Dynamic;
using System.Linq.Expressions;
namespace ValsaVex.Maintenance.Data
{
	/// <summary>
	/// With no Name given, the attribute maps this class to a table named after the class. Because
	/// every column skips the concurrency check, updates and deletes find the row by Code alone, so
	/// the last write wins.
	/// </summary>
	[global::System.Data.Linq.Mapping.TableAttribute()]
	public class PlanTemplate
	{
		
		/// <summary>
		/// Plain backing fields with no change notification; since the Column attributes name no
		/// Storage, LINQ to SQL reads and writes them through the property accessors.
		/// </summary>
		private int code;
		private string planType;
		private string phType;
		private decimal commission;
        private decimal repsCommission;
        private decimal noCommissionAmount;

		/// <summary>
		/// Being IsDbGenerated, any value set here before an insert is not sent; after
		/// SubmitChanges the new identity is written back through this setter, and later updates
		/// locate the row by it.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Code", DbType="int NOT NULL", UpdateCheck=UpdateCheck.Never, IsDbGenerated=true, IsPrimaryKey=true)]
		public int Code
		{
			get
			{
				return this.code;
			}
			set
			{
                this.code = value;
			}
		}

		/// <summary>
		/// PlanNameIs filters on this column; the NVarChar length limit is enforced only by the
		/// database, not by the setter.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PlanType", DbType="NVarChar(87) NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public string PlanType
		{
			get
			{
				return this.planType;
			}
			set
			{
                    this.planType = value;

			}
		}

        /// <summary>
        /// The constructor defaults this to a fixed text, and both PhoneName and PhoneNameIs read
        /// it.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Name = "PhType", DbType = "NVarChar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
		public string PhType
		{
			get
			{
				return this.phType;
			}
			set
			{

                    this.phType = value;

			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Carrier", DbType="NVarChar(50) NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public string Carrier
		{
			get;set;
		}

		/// <summary>
		/// A NOT NULL money column mapped to a non-nullable decimal, so a loaded row never holds
		/// null here and a new object starts at zero.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="REBATE", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public decimal REBATE
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="RebateEffectDate", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< System.DateTime> RebateEffectDate
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="RebateEffectAmt", DbType="money NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< decimal> RebateEffectAmt
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="COMMISSION", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public decimal Commission
		{
			get {
                return this.commission;
			}
          
			set {
                this.commission = value;
			
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="CommissEffectDate", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< System.DateTime> CommissEffectDate
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="CommissEffectAmt", DbType="money NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< decimal> CommissEffectAmt
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PhSalePrice", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public decimal PhSalePrice
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PhPriceEffectDate", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< System.DateTime> PhPriceEffectDate
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PhPriceEffectAmt", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< decimal> PhPriceEffectAmt
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="RepsCommission", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public decimal RepsCommission
		{
			get {
                return this.repsCommission;
			}
			set {
                    this.repsCommission = value;
			}
		}

		/// <summary>
		/// byte matches tinyint's 0 to 255 range; the constructor leaves it unset, so a new
		/// template holds 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="ContractPeriod", DbType="tinyint NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public byte ContractPeriod
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Bonus1", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public decimal Bonus1
		{
			get;set;
		}

		/// <summary>
		/// The bonus windows are nullable, but the constructor fills both ends of each so a new
		/// template carries a closed window instead of nulls.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Bonus1FROM", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< System.DateTime> Bonus1FROM
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Bonus1TO", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< System.DateTime> Bonus1TO
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Bonus2", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public decimal Bonus2
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Bonus2FROM", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< System.DateTime> Bonus2FROM
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="Bonus2TO", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< System.DateTime> Bonus2TO
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PhonePurchPrice", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public decimal PhonePurchPrice
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PlanCat", DbType="NVarChar(10) NULL", UpdateCheck=UpdateCheck.Never)]
		public string PlanCat
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PlnType", DbType="NVarChar(55) NULL", UpdateCheck=UpdateCheck.Never)]
		public string PlnType
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="NetworkType", DbType="NVarChar(20) NULL", UpdateCheck=UpdateCheck.Never)]
		public string NetworkType
		{
			get;set;
		}

		/// <summary>
		/// real is a single-precision column, so values round to about seven significant digits
		/// through float.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PlanValue", DbType="real NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< float> PlanValue
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DateCreated", DbType="datetime NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< System.DateTime> DateCreated
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DateModified", DbType="datetime NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< System.DateTime> DateModified
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DateEffective", DbType="datetime NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< System.DateTime> DateEffective
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="DateDiscontinued", DbType="datetime NULL", UpdateCheck=UpdateCheck.Never)]
		public Nullable< System.DateTime> DateDiscontinued
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="PlanTemplateCode", DbType="NVarChar(20) NULL", UpdateCheck=UpdateCheck.Never)]
		public string PlanTemplateCode
		{
			get;set;
		}

		/// <summary>
		/// CreatedBy and UpdatedBy hold at most eight characters; the constructor's six-character
		/// default fits.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="CreatedBy", DbType="NVarChar(8) NULL", UpdateCheck=UpdateCheck.Never)]
		public string CreatedBy
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="UpdatedBy", DbType="NVarChar(8) NULL", UpdateCheck=UpdateCheck.Never)]
		public string UpdatedBy
		{
			get;set;
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="NoCommissionAmount", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
		public decimal NoCommissionAmount
		{
			get {
                return this.noCommissionAmount;
			}
			set {
                this.noCommissionAmount = value;
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="TargetCat", DbType="NVarChar(50) NULL", UpdateCheck=UpdateCheck.Never)]
		public string TargetCat
		{
			get;set;
		}

        /// <summary>
        /// Returned as an expression, not a delegate, so passing it to OrderBy or GroupBy on a
        /// table sorts or groups by PhType in SQL.
        /// </summary>
        public static Expression<Func<PlanTemplate, string>> PhoneName
        {
            get
            {
                return d => d.PhType;
            }
        }

        /// <summary>
        /// The name argument is captured into the expression and sent as a query parameter; the SQL
        /// equality then follows the column's collation for case sensitivity.
        /// </summary>
        public static Expression<Func<PlanTemplate, bool>> PhoneNameIs(string name)
        {
            return d => d.PhType == name;
        }

        public static Expression<Func<PlanTemplate, bool>> PlanNameIs(string name)
        {
            return d => d.PlanType == name;
        }

        /// <summary>
        /// Sets every amount to zero, nulls the three effect dates but zeroes their amounts, and
        /// fixes the bonus and effective windows, so an object built here can be inserted without
        /// the caller filling each NOT NULL column.
        /// </summary>
        public PlanTemplate()
        {
            PhType = "Contract Only";
            REBATE = 0.00M;
            RebateEffectDate = null;
            RebateEffectAmt = 0.00m;
            CommissEffectDate = null;
            CommissEffectAmt = 0.00m;
            PhSalePrice = 0.00m;
            PhPriceEffectDate = null;
            PhPriceEffectAmt = 0.00m;
            RepsCommission = 0.00m;
            Bonus1 = 0.00m;
            // Each date is parsed from fixed text on every construction, giving the same window to
            // every new template.
            Bonus1FROM = DateTime.Parse("2013-01-01");
            Bonus1TO = DateTime.Parse("2020-01-01");
            Bonus2 = 0.00m;
            Bonus2FROM = DateTime.Parse("2013-01-01");
            Bonus2TO = DateTime.Parse("2020-01-01");
            PhonePurchPrice = 0.00m;
            // Local time, not UTC; the two separate calls can differ by a few ticks.
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            DateEffective = DateTime.Parse("2013-01-01");
            DateDiscontinued = DateTime.Parse("2020-01-01");
            CreatedBy = "import";
            UpdatedBy = "import";
            NoCommissionAmount = 0.00m;
            TargetCat = null;

        }
	}


    /// <summary>
    /// Stores one barcode-to-category pairing per row, keyed by an identity Code.
    /// </summary>
    [Table(Name = "tblProductBarCodeCategoryAllocation")]
    public class ProductBarcodeAllocation
    {

        /// <summary>
        /// The DbType text matters when the schema is created from these mappings with
        /// CreateDatabase; queries and inserts use the Name and flags.
        /// </summary>
        [Column(Name="Code",DbType= "int  identity(1,1) not null primary key",IsDbGenerated = true, IsPrimaryKey = true)]
        public int Code { get; set; }

        [Column(Name="Barcode", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string BarCode { get; set; }

        [Column(Name = "CategoryName", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string CategoryName { get; set; }

        /// <summary>
        /// Not IsDbGenerated, so LINQ to SQL sends the property value on insert and the column
        /// DEFAULT does not fire; an unset DateTime is DateTime.MinValue, below the SQL datetime
        /// range, so callers set it first.
        /// </summary>
        [Column(Name = "CreateDate", DbType = "datetime NOT NULL DEFAULT (getdate())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime CreateDate { get; set; }

        [Column(Name="ModifiedDate", DbType = "datetime NOT NULL DEFAULT (getdate())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime ModifiedDate { get; set; }

        /// <summary>
        /// datetimeoffset keeps the offset the value was written with, which
        /// isModifieddateGreaterUTC discards.
        /// </summary>
        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTimeOffset ModifiedDateUTC { get; set; }

    }


    /// <summary>
    /// Static filters over ProductBarcodeAllocation, each built as an expression so it runs inside
    /// the SQL query.
    /// </summary>
    public class ProductBarcodeAllocationPredicate
    {
        public static Expression<Func<ProductBarcodeAllocation, bool>> BarCodeIs(string barcode)
        {
            // Lowers both sides so the match ignores case whatever the collation: a stored "ABC12"
            // matches the argument "abc12".
            return l => l.BarCode.ToLower() == barcode.ToLower();
        }

        public static Expression<Func<ProductBarcodeAllocation, bool>> IsIdValid(int idvalue)
        {
            return l => l.Code == idvalue;
        }

        /// <summary>
        /// Matches every row except the one with the given key; combined with another filter it
        /// excludes a known row from the result.
        /// </summary>
        public static Expression<Func<ProductBarcodeAllocation, bool>> IsIdNotEquals(int idvalue)
        {
            return i => i.Code != idvalue;
        }

        public static Expression<Func<ProductBarcodeAllocation, bool>> IsCategoryExists(string categoryname)
        {
            // The argument is used as a LIKE pattern, so % and _ inside it act as wildcards and a
            // plain name behaves as equality under the collation. SqlMethods.Like only works
            // inside a LINQ to SQL query and throws if the expression is compiled and run in
            // memory.
            return o => SqlMethods.Like(o.CategoryName , categoryname);
        }

        public static Expression<Func<ProductBarcodeAllocation, bool>> isLastModifiedDateGreate(DateTime daterequest)
        {
            // Inclusive: a row modified exactly at daterequest is kept.
            return i => i.ModifiedDate >= daterequest;
        }

        public static Expression<Func<ProductBarcodeAllocation, bool>> isModifieddateGreaterUTC(DateTimeOffset systemctiondateutc)
        {
            // Rebuilds the stored value from its date and time parts with a zero offset, so its
            // wall-clock time is read as UTC; a value of 10:30 at +02:00 becomes 10:30 at +00:00,
            // two hours after the instant it recorded, before the comparison. Ticks below a
            // millisecond are dropped.
            return o => new DateTimeOffset(o.ModifiedDateUTC.Year, o.ModifiedDateUTC.Month,
                o.ModifiedDateUTC.Day, o.ModifiedDateUTC.Hour, o.ModifiedDateUTC.Minute, o.ModifiedDateUTC.Second,
                o.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= systemctiondateutc;
        }

    }


    /// <summary>
    /// Each row ties a combo product barcode to a parent, held both as ComboParentCode and as
    /// ParentBarCode, along with a category and short text.
    /// </summary>
    [Table(Name = "tblProductCombAllocation")]
    public class ProductComboAllocation
    {

        [Column(Name="ccode",DbType = "int identity(1,1) not null primary key", IsPrimaryKey = true, IsDbGenerated = true)]
        public int ComboCode { get; set; }

        [Column(Name="comboparentid",DbType = "int not null", UpdateCheck = UpdateCheck.Never)]
        public int ComboParentCode { get; set; }

        [Column(Name = "comboproductbarcode", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string ComboProductBarCode { get; set; }

        [Column(Name = "parentbarcode", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string ParentBarCode { get; set; }

        [Column(Name = "categoryName",DbType="nvarchar(max) not null",UpdateCheck=UpdateCheck.Never)]
        public string ComboCategoryName { get; set; }

        [Column(Name = "comboitemshorttext", DbType = "nvarchar(max) not null",UpdateCheck=UpdateCheck.Never)]
        public string ComboShortName { get; set; }

        /// <summary>
        /// The database default is 0, and IsSegmentCodeNotZero filters those rows out.
        /// </summary>
        [Column(Name = "ParentSegmentCode", DbType="int not null default(0)",UpdateCheck=UpdateCheck.Never)]
        public int ParentSegmentCode { get; set; }

        /// <summary>
        /// Unlike ProductBarcodeAllocation these dates are nullable, so an unset value is sent as
        /// null instead of DateTime.MinValue.
        /// </summary>
        [Column(Name = "CreatedDate", DbType = "datetime null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public Nullable<System.DateTime> CreatedDate { get; set; }

        [Column(Name = "LastUpdated", DbType = "datetime null default(getdate())", UpdateCheck= UpdateCheck.Never)]
        public Nullable<System.DateTime> LastUpdated { get; set; }

        [Column(Name = "modifieddateutc", DbType = "datetimeoffset(7) not null default(GETUTCDATE())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTimeOffset ModifiedDateUTC { get; set; }

    }


    public class ProductComboAllocationPredicate
    {
        /// <summary>
        /// Matches on ParentBarCode, not ComboProductBarCode, and treats the argument as a LIKE
        /// pattern.
        /// </summary>
        public static Expression<Func<ProductComboAllocation, bool>> IsbarcodeExists(string barcode)
        {
            return l => SqlMethods.Like(l.ParentBarCode, barcode);
        }

        public static Expression<Func<ProductComboAllocation, bool>> isCombomodifiedDateless(DateTime modifieddate)
        {
            // Keeps rows whose LastUpdated is on or after modifieddate; the expression is the same
            // as isLastModifiedDateGreate's.
            return k => k.LastUpdated >= modifieddate ;
        }

        public static Expression<Func<ProductComboAllocation, bool>> IsSegmentCodeNotZero()
        {
            // Takes no argument; drops rows still holding the column default of 0.
            return o => o.ParentSegmentCode != 0;
        }

        public static Expression<Func<ProductComboAllocation, bool>> IsSegmentationCodeExists(int segmentationcode)
        {
            return l => l.ParentSegmentCode == segmentationcode;
        }

        public static Expression<Func<ProductComboAllocation, bool>> isComboParentCode(int parentcode)
        {
            return n => n.ComboParentCode == parentcode;
        }

        public static Expression<Func<ProductComboAllocation, bool>> isLastModifiedDateGreate(DateTime modifieddate)
        {
            // Keeps rows updated on or after modifieddate. Rows with a null LastUpdated are
            // excluded here too.
            return k => k.LastUpdated >= modifieddate;
        }

        public static Expression<Func<ProductComboAllocation, bool>> isComboProductBarCodeExists(string comboproductbarcode)
        {
            // LIKE on the combo's own barcode, the counterpart of IsbarcodeExists for the parent
            // side.
            return o => SqlMethods.Like(o.ComboProductBarCode, comboproductbarcode);
        }

    }


    /// <summary>
    /// Each row lists one included item for a catalogue barcode, grouped by group name, with its
    /// own price, GST and active flag.
    /// </summary>
    [Table(Name = "tblproductextraincludes")]
    public class ProductExtraIncludes
    {

        [Column(Name="code", DbType = "int  primary key not null identity(1,1)", IsDbGenerated = true, IsPrimaryKey = true)]
        public int Code { get; set; }

        [Column(Name = "cataloguebarcode", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string CatalogueBarcode { get; set; }

        [Column(Name = "standeardincludebarcode", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string StandeardIncludeBarcode { get; set; }

        /// <summary>
        /// These three text columns have no NOT NULL, so they may load as null.
        /// </summary>
        [Column(Name = "itemname", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string Itemname { get; set; }

        [Column(Name = "extragroupname", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string ProductGroupName { get; set; }

        [Column(Name = "itemdescription", DbType = "nvarchar(max)", UpdateCheck = UpdateCheck.Never)]
        public string ItemDescription { get; set; }

        [Column(Name = "saleprice", DbType = "money constraint DF_tblproductextraincludes_price not null default (0)", UpdateCheck = UpdateCheck.Never)]
        public decimal ItemSalePrice { get; set; }

        /// <summary>
        /// decimal(9,2) keeps two decimal places, so SQL Server rounds extra digits on save, and
        /// values needing more than seven whole digits do not fit.
        /// </summary>
        [Column(Name = "gst",DbType="decimal(9,2) constraint DF_tblproductextraincludes_gst not null default(0.0)",UpdateCheck=UpdateCheck.Never)]
        public decimal GST { get; set; }

        [Column(Name = "imageavailable", DbType = "bit constraint DF_tblproductextraincludes_imageavailable not null default(0)", UpdateCheck = UpdateCheck.Never)]
        public bool ImageAvailable { get; set; }

        [Column(Name="itemactive",DbType="bit constraint DF_tblproductextraincludes_itemactive not null default(0)",UpdateCheck=UpdateCheck.Never)]
        public bool ItemActive { get; set; }

        [Column(Name = "createdby", DbType = "nvarchar(max)  constraint DF_tblproductextraincludes_createdby NOT NULL default('')", UpdateCheck = UpdateCheck.Never)]
        public string CreatedBy { get; set; }

        [Column(Name = "createddate", DbType = "datetime constraint DF_tblproductextraincludes_createddate not null default(getdate())", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime CreatedDate { get; set; }

        [Column(Name = "lastupdated", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public Nullable<System.DateTime> LastUpdated { get; set; }

    }

    public class ProductExtraIncludesPredicate
    {
        /// <summary>
        /// The lifted comparison is false when LastUpdated is null, and SQL drops such rows too, so
        /// rows never updated are left out.
        /// </summary>
        public static Expression<Func<ProductExtraIncludes, bool>> isLastModifiedDateGreater(DateTime modifieddate)
        {
            return i => i.LastUpdated >= modifieddate;
        }

        public static Expression<Func<ProductExtraIncludes, bool>> IsCatalogueBarcodeandGroupNameExists(string catalogueBarcode, string groupName)
        {
            // Trims and lowers the stored barcode but only lowers the argument: a stored " AB12 "
            // matches "ab12", while the argument " ab12" matches nothing. The group name is
            // compared case-insensitively without trimming on either side.
            return i => i.CatalogueBarcode.Trim().ToLower() == catalogueBarcode.ToLower() && i.ProductGroupName.ToLower() == groupName.ToLower();
        }

    }

    /// <summary>
    /// Each row is one item keyed by its identity Code, with price, GST, image details and both
    /// local and offset-aware change times.
    /// </summary>
    [Table(Name = "tblproductitemcollection")]
    public class ProductItem
    {

        [Column(Name="code",DbType = "int  identity(1,1) primary key not null", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Code { get; set; }

        [Column(Name= "itembarcode", DbType = "nvarchar(max) not null ", UpdateCheck = UpdateCheck.Never)]
        public string ItemBarcode { get; set; }


        [Column(Name= "itemname", DbType = "nvarchar(max) not null", UpdateCheck = UpdateCheck.Never)]
        public string ItemName { get; set; }

        [Column(Name= "itemdescription", DbType = "nvarchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string ItemDescription { get; set; }

        [Column(Name= "itemsaleprice", DbType = "money  constraint DF_tblproductitemcollection_itemsaleprice not null default (0)", UpdateCheck = UpdateCheck.Never)]
        public decimal ItemSalePrice { get; set; }



        [Column(Name = "itemgst", DbType = "decimal(9,2) constraint DF_tblproductitemcollection_itemgst not null default(0.0)", UpdateCheck = UpdateCheck.Never)]
        public decimal ItemGST { get; set; }


        /// <summary>
        /// ItemImageAvailable and ImageUrl are separate columns; nothing here keeps the flag and
        /// the URL consistent.
        /// </summary>
        [Column(Name = "itemimageavailable", DbType = "bit constraint DF_tblproductitemcollection_itemimageavailable not null default(0)", UpdateCheck = UpdateCheck.Never)]
        public bool ItemImageAvailable { get; set; }


        [Column(Name = "imageUrl", DbType = "nvarchar(max) null", UpdateCheck = UpdateCheck.Never)]
        public string ImageUrl { get; set; }

        [Column(Name="createdby",DbType="nvarchar(max)  constraint DF_tblproductitemcollection_createdby NOT NULL default('')",UpdateCheck=UpdateCheck.Never)]
        public string CreatedBy { get; set; }

        [Column(Name="createddate",DbType="datetime constraint DF_tblproductitemcollection_createddate not null default(getdate())",UpdateCheck=UpdateCheck.Never)]
        public System.DateTime CreatedDate { get; set; }

        /// <summary>
        /// Nullable, and not set by any code shown here, so rows may have no last-update time while
        /// ModifiedDateUTC always holds one.
        /// </summary>
        [Column(Name = "lastupdated", DbType = "datetime null", UpdateCheck = UpdateCheck.Never)]
        public Nullable<System.DateTime> LastUpdated { get; set; }

        /// <summary>
        /// The column DEFAULT does not apply through LINQ to SQL inserts, so an unset property
        /// sends DateTimeOffset.MinValue.
        /// </summary>
        [Column(Name="modifieddateutc",DbType="datetimeoffset(7) not null default(GETUTCDATE())",UpdateCheck=UpdateCheck.Never)]
        public System.DateTimeOffset ModifiedDateUTC { get; set; }

    }
}
