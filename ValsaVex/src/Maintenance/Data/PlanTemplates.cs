/*
 * Maps one row of the PlanTemplate table to a LINQ to SQL entity, with a private field behind each
 * mapped property and a constructor that fills a new instance with defaults for imported rows.
 * Mapping is by attribute: a DataContext reads and writes each property that carries Column, while
 * the eight auto-properties with no attribute exist only in memory. Every mapped column is marked
 * UpdateCheck.Never, so none of them is compared in the optimistic concurrency check LINQ to SQL
 * runs when it updates or deletes a tracked row.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
	/// <summary>
	/// The table name is given because it differs from the class name; without Name, LINQ to SQL
	/// would look for a table called PlanTemplates.
	/// </summary>
	[Table(Name="PlanTemplate")]

    public class PlanTemplates
    {
        /// <summary>
        /// Backing fields for the mapped properties. No Column names a Storage member, so LINQ to
        /// SQL loads and saves through the public getters and setters, and any logic later added to
        /// a setter also runs while rows are being read.
        /// </summary>
        private int code;
        private string carrier;
        private decimal commission;
        private short contractPeriod;
        private string planCat;
        private string planType;
        /// <summary>
        /// Nullable to match the real NULL column; a null here means the row has no plan value, so
        /// readers must check HasValue.
        /// </summary>
        private Nullable<float> planValue;
        private string plnType;
        private string phType;
        private string networkType;
        private decimal noCommissionAmount;
        private decimal repsCommission;
        /// <summary>
        /// Backs REBATE, whose property name is in upper case.
        /// </summary>
        private decimal rEBATE;
        /// <summary>
        /// Each effect date is nullable and is paired with a nullable amount; the date and the
        /// amount are set independently.
        /// </summary>
        private Nullable<DateTime> rebateEffectDate;
        private Nullable<decimal> rebateEffectAmt;
        private Nullable<DateTime> commissEffectDate;
        private Nullable<decimal> commissEffectAmt;
        private decimal phSalePrice;
        private Nullable<DateTime> phPriceEffectDate;
        private Nullable<decimal> phPriceEffectAmt;
        private decimal bonus1;
        /// <summary>
        /// Each bonus amount has its own FROM and TO dates, stored as separate columns.
        /// </summary>
        private Nullable<DateTime> bonus1FROM;
        private Nullable<DateTime> bonus1TO;
        private decimal bonus2;
        private Nullable<DateTime> bonus2FROM;
        private Nullable<DateTime> bonus2TO;
        private decimal phonePurchPrice;
        private Nullable<DateTime> dateCreated;
        private Nullable<DateTime> dateModified;
        private Nullable<DateTime> dateEffective;
        private Nullable<DateTime> dateDiscontinued;
        private string planTemplateCode;
        private string createdBy;
        private string updatedBy;
        private string targetCat;
        private string commissionId;
        private string bonus1Id;
        private string bonus2Id;
        private string rebateId;

        /// <summary>
        /// Sets the defaults used for a new, imported row: zero amounts, fixed bonus and effective
        /// windows, "import" as creator and updater, and all four Modified flags cleared. Carrier,
        /// Commission, ContractPeriod, PlanCat, PlanType, PlanValue, PlnType, NetworkType,
        /// PlanTemplateCode and the four Id strings keep their type defaults, so PlanType, whose
        /// column is NOT NULL, stays null until a caller sets it. LINQ to SQL also calls this
        /// constructor when it builds rows from a query and then overwrites the mapped values.
        /// </summary>
        public PlanTemplates()
        {
            // PhType maps to a NOT NULL column, so it gets a non-null default here.
            PhType = "Contract Only";
            REBATE = 0.0m;
            // Each effect date starts null while its amount starts at zero, so a new row holds an
            // amount but no date from which it applies.
            RebateEffectDate = null;
            RebateEffectAmt = 0.0m;
            CommissEffectDate = null;
            CommissEffectAmt = 0.0m;
            PhSalePrice = 0.0m;
            PhPriceEffectDate = null;
            PhPriceEffectAmt = 0.0m;
            RepsCommission = 0m;
            Bonus1 = 0.0M;
            // The bonus windows and the effective window all use the same fixed start and end
            // dates, parsed from strings by DateTime.Parse under the current culture.
            Bonus1FROM = DateTime.Parse("2013-1-1");
            Bonus1TO = DateTime.Parse("2020-1-1");
            Bonus2 = 0.0M;
            Bonus2FROM = DateTime.Parse("2013-1-1");
            Bonus2TO = DateTime.Parse("2020-1-1");
            PhonePurchPrice = 0.0m;
            // DateTime.Now is local time and is read twice, so DateCreated and DateModified can
            // differ by a few ticks. Both record when the object was built, not when it is saved.
            DateCreated = DateTime.Now;
            DateModified =  DateTime.Now;
            DateEffective =  DateTime.Parse("2013-1-1");
            DateDiscontinued =  DateTime.Parse("2020-1-1");
            // CreatedBy and UpdatedBy map to NVarChar(8); the six-character "import" fits, but a
            // longer user name set later must stay within eight characters.
            CreatedBy = "import";
            UpdatedBy = "import";
            NoCommissionAmount = 0.0m;
            TargetCat = null;

            // The Modified flags are not columns. Clearing them makes a fresh instance report no
            // pending change for commission, either bonus or the rebate, and the matching
            // UpdatingAmount properties stay at zero.
            CommissionModified = false;
            Bonus1Modified = false;
            Bonus2Modified = false;
            RebateModified = false;
        }

        /// <summary>
        /// IsDbGenerated makes the database assign Code on insert, and LINQ to SQL copies the new
        /// value back after SubmitChanges, so a value set beforehand is not sent. IsPrimaryKey
        /// makes Code the identity the DataContext uses to track the row and to find it on update
        /// or delete.
        /// </summary>
        [Column(DbType="int NOT NULL", UpdateCheck=UpdateCheck.Never, IsPrimaryKey=true, IsDbGenerated=true)]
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
        /// Nullable nvarchar(50); a null carrier is accepted both here and in the database.
        /// </summary>
        [Column(DbType="nvarchar(50) NULL", UpdateCheck=UpdateCheck.Never)]
        public string Carrier
        {
            get
            {
                return this.carrier;
            }
            set
            {

                    this.carrier = value;
           
            }
        }

        /// <summary>
        /// The column name is given explicitly as COMMISSION. money keeps four decimal places, so a
        /// value such as 12.34567 is stored as 12.3457 and reads back that way.
        /// </summary>
        [Column(Name="COMMISSION", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal Commission
        {
            get
            {
                return this.commission;
            }
            set
            {

                    this.commission = value;
            }
        }

        /// <summary>
        /// tinyint holds 0 to 255 while short is wider, so a value such as 300 or -1 passes this
        /// setter but fails when the row is saved.
        /// </summary>
        [Column(DbType="tinyint NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public short ContractPeriod
        {
            get
            {
                return this.contractPeriod;
            }
            set
            {
                this.contractPeriod = value;
            }
        }

        /// <summary>
        /// None of the setters check length; a string longer than the column size, here 10
        /// characters, is only rejected by the database on save.
        /// </summary>
        [Column(DbType="nvarchar(10) NULL", UpdateCheck=UpdateCheck.Never)]
        public string PlanCat
        {
            get
            {
                return this.planCat;
            }
            set
            {
                this.planCat = value;
            }
        }

        /// <summary>
        /// The column is NOT NULL, so PlanType must be set, at most 87 characters long, before the
        /// row is inserted.
        /// </summary>
        [Column(DbType="nvarchar(87) NOT NULL", UpdateCheck=UpdateCheck.Never)]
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
        /// real is single precision, which matches float here; values with more than about seven
        /// significant digits lose precision.
        /// </summary>
        [Column(DbType="real NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<float> PlanValue
        {
            get
            {
                return this.planValue;
            }
            set
            {                
                this.planValue = value;
            }
        }

        [Column(DbType="nvarchar(55) NULL", UpdateCheck=UpdateCheck.Never)]
        public string PlnType
        {
            get
            {
                return this.plnType;
            }
            set
            {
                this.plnType = value;
            }
        }

        /// <summary>
        /// The constructor sets this to "Contract Only", so a new row satisfies the NOT NULL column
        /// unless a caller assigns null.
        /// </summary>
        [Column(DbType="nvarchar(50) NOT NULL", UpdateCheck=UpdateCheck.Never)]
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

        /// <summary>
        /// Nullable nvarchar(20), so the network type may be absent.
        /// </summary>
        [Column(DbType="nvarchar(20) NULL", UpdateCheck=UpdateCheck.Never)]
        public string NetworkType
        {
            get
            {
                return this.networkType;
            }
            set
            {               
                this.networkType = value;
            }
        }

        /// <summary>
        /// money NOT NULL; the constructor starts it at zero.
        /// </summary>
        [Column(DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal NoCommissionAmount
        {
            get
            {
                return this.noCommissionAmount;
            }
            set
            {               
                this.noCommissionAmount = value;
            }
        }

        /// <summary>
        /// The constructor sets 0m, so a new row carries no reps commission until one is assigned.
        /// </summary>
        [Column(DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal RepsCommission
        {
            get
            {
                return this.repsCommission;
            }
            set
            {                
                this.repsCommission = value;
            }
        }

        /// <summary>
        /// Mapped to the REBATE column. As a money NOT NULL column it can't be null, unlike the
        /// nullable RebateEffectAmt that follows.
        /// </summary>
        [Column(Name="REBATE", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal REBATE
        {
            get
            {
                return this.rEBATE;
            }
            set
            {
                this.rEBATE = value;
            }
        }

        /// <summary>
        /// smalldatetime keeps whole minutes only, so seconds are rounded on save; a time of
        /// 10:15:40 reads back as 10:16.
        /// </summary>
        [Column(Name="RebateEffectDate", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> RebateEffectDate
        {
            get
            {
                return this.rebateEffectDate;
            }
            set
            {                
                this.rebateEffectDate = value;
            }
        }

        /// <summary>
        /// Nullable in both the property and the column, but the constructor starts it at zero
        /// rather than null.
        /// </summary>
        [Column(Name="RebateEffectAmt", DbType="money NULL", UpdateCheck=UpdateCheck.Never)]
        public Nullable<decimal> RebateEffectAmt
        {
            get
            {
                return this.rebateEffectAmt;
            }
            set
            {
                this.rebateEffectAmt = value;
            }
        }

        /// <summary>
        /// Commission effect date, with the same minute rounding as the other smalldatetime
        /// columns.
        /// </summary>
        [Column(Name="CommissEffectDate", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> CommissEffectDate
        {
            get
            {
                return this.commissEffectDate;
            }
            set
            {
                this.commissEffectDate = value;
            }
        }

        /// <summary>
        /// The constructor sets this to zero while leaving CommissEffectDate null.
        /// </summary>
        [Column(Name="CommissEffectAmt", DbType="money NULL", UpdateCheck=UpdateCheck.Never)]
        public Nullable<decimal> CommissEffectAmt
        {
            get
            {
                return this.commissEffectAmt;
            }
            set
            {
                this.commissEffectAmt = value;
            }
        }

        /// <summary>
        /// money NOT NULL, zero on a new row.
        /// </summary>
        [Column(Name="PhSalePrice", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal PhSalePrice
        {
            get
            {
                return this.phSalePrice;
            }
            set
            {                
                this.phSalePrice = value;
            }
        }

        [Column(Name="PhPriceEffectDate", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> PhPriceEffectDate
        {
            get
            {
                return this.phPriceEffectDate;
            }
            set
            {
                this.phPriceEffectDate = value;
            }
        }

        [Column(Name="PhPriceEffectAmt", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public Nullable<decimal> PhPriceEffectAmt
        {
            get
            {
                return this.phPriceEffectAmt;
            }
            set
            {
                this.phPriceEffectAmt = value;
            }
        }

        /// <summary>
        /// Bonus1 and its FROM and TO dates are three separate columns; nothing in this class
        /// checks that FROM comes before TO.
        /// </summary>
        [Column(Name="Bonus1", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal Bonus1
        {
            get
            {
                return this.bonus1;
            }
            set
            {                
                this.bonus1 = value;
            }
        }

        /// <summary>
        /// Start of the Bonus1 window; the constructor gives it the same fixed start date as
        /// Bonus2FROM and DateEffective.
        /// </summary>
        [Column(Name="Bonus1FROM", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> Bonus1FROM
        {
            get
            {
                return this.bonus1FROM;
            }
            set
            {
                this.bonus1FROM = value;
            }
        }

        /// <summary>
        /// End of the Bonus1 window; the constructor gives it the same fixed end date as Bonus2TO
        /// and DateDiscontinued.
        /// </summary>
        [Column(Name="Bonus1TO", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> Bonus1TO
        {
            get
            {
                return this.bonus1TO;
            }
            set
            {
                this.bonus1TO = value;
            }
        }

        /// <summary>
        /// Same layout as Bonus1: a money amount with its own FROM and TO dates.
        /// </summary>
        [Column(Name="Bonus2", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal Bonus2
        {
            get
            {
                return this.bonus2;
            }
            set
            {
                this.bonus2 = value;
            }
        }

        /// <summary>
        /// Start of the Bonus2 window, smalldatetime and nullable.
        /// </summary>
        [Column(Name="Bonus2FROM", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> Bonus2FROM
        {
            get
            {
                return this.bonus2FROM;
            }
            set
            {
                this.bonus2FROM = value;
            }
        }

        /// <summary>
        /// End of the Bonus2 window.
        /// </summary>
        [Column(Name="Bonus2TO", DbType="smalldatetime NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> Bonus2TO
        {
            get
            {
                return this.bonus2TO;
            }
            set
            {
                this.bonus2TO = value;
            }
        }

        /// <summary>
        /// money NOT NULL, zero on a new row.
        /// </summary>
        [Column(Name="PhonePurchPrice", DbType="money NOT NULL", UpdateCheck=UpdateCheck.Never)]
        public decimal PhonePurchPrice
        {
            get
            {
                return this.phonePurchPrice;
            }
            set
            {
                this.phonePurchPrice = value;
            }
        }

        /// <summary>
        /// Unlike the smalldatetime columns, datetime keeps seconds and fractions rounded to about
        /// three milliseconds, so the DateTime.Now set by the constructor is stored close to its
        /// full value.
        /// </summary>
        [Column(Name="DateCreated", DbType="datetime NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> DateCreated
        {
            get
            {
                return this.dateCreated;
            }
            set
            {
                this.dateCreated = value;
            }
        }

        /// <summary>
        /// Set once by the constructor; nothing in this class refreshes it when other properties
        /// change.
        /// </summary>
        [Column(Name="DateModified", DbType="datetime NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> DateModified
        {
            get
            {
                return this.dateModified;
            }
            set
            {
                this.dateModified = value;
            }
        }

        /// <summary>
        /// DateEffective and DateDiscontinued bound the period the template applies to; both start
        /// at the fixed dates set in the constructor.
        /// </summary>
        [Column(Name="DateEffective", DbType="datetime NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> DateEffective
        {
            get
            {
                return this.dateEffective;
            }
            set
            {
                this.dateEffective = value;
            }
        }

        [Column(Name="DateDiscontinued", DbType="datetime NULL", UpdateCheck=UpdateCheck.Never)]
        public System.Nullable<System.DateTime> DateDiscontinued
        {
            get
            {
                return this.dateDiscontinued;
            }
            set
            {
                this.dateDiscontinued = value;
            }
        }

        /// <summary>
        /// Nullable NVarChar(20); the constructor leaves it null.
        /// </summary>
        [Column(Name="PlanTemplateCode", DbType="NVarChar(20) NULL", UpdateCheck=UpdateCheck.Never)]
        public string PlanTemplateCode
        {
            get
            {
                return this.planTemplateCode;
            }
            set
            {
                this.planTemplateCode = value;
            }
        }

        /// <summary>
        /// At most eight characters in the database; "import" by default.
        /// </summary>
        [Column(Name="CreatedBy", DbType="NVarChar(8) NULL", UpdateCheck=UpdateCheck.Never)]
        public string CreatedBy
        {
            get
            {
                return this.createdBy;
            }
            set
            {
                this.createdBy = value;
            }
        }

        /// <summary>
        /// Also limited to eight characters; "import" by default.
        /// </summary>
        [Column(Name="UpdatedBy", DbType="NVarChar(8) NULL", UpdateCheck=UpdateCheck.Never)]
        public string UpdatedBy
        {
            get
            {
                return this.updatedBy;
            }
            set
            {
                this.updatedBy = value;
            }
        }

        /// <summary>
        /// The constructor sets this to null explicitly, which is the same as the string default.
        /// </summary>
        [Column(Name = "TargetCat", DbType = "NVarChar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string TargetCat
        {
            get
            {
                return this.targetCat;
            }
            set
            {
                this.targetCat = value;
            }
        }

        /// <summary>
        /// These auto-properties have no Column attribute, so LINQ to SQL never loads or saves
        /// them. Rows read from the database get only what the constructor sets: zero amounts and
        /// false flags.
        /// </summary>
        public decimal CommissionUpdatingAmount { get; set; }
        /// <summary>
        /// Each Modified flag pairs with the UpdatingAmount just above it; the constructor clears
        /// all four flags.
        /// </summary>
        public bool CommissionModified { get; set; }
        public decimal Bonus1UpdatingAmount { get; set; }
        public bool Bonus1Modified { get; set; }
        public decimal Bonus2UpdatingAmount { get; set; }
        public bool Bonus2Modified { get; set; }
        public decimal RebateUpdatingAmount { get; set; }
        public bool RebateModified { get; set; }

        /// <summary>
        /// The fully qualified ColumnAttribute is the same attribute as the shorter Column used
        /// above, so these four Id strings are mapped like any other column.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(DbType="nvarchar(20) NULL", UpdateCheck=UpdateCheck.Never)]
		public string CommissionId
		{
			get
			{
				return this.commissionId;
			}
			set
			{
				this.commissionId = value;
			}
		}
		
		/// <summary>
		/// Nullable nvarchar(20), holding the id that goes with Bonus1.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(DbType="nvarchar(20) NULL", UpdateCheck=UpdateCheck.Never)]
		public string Bonus1Id
		{
			get
			{
				return this.bonus1Id;
			}
			set
			{
				this.bonus1Id = value;
			}
		}
		
		/// <summary>
		/// Nullable nvarchar(20), holding the id that goes with Bonus2.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(DbType="nvarchar(20) NULL", UpdateCheck=UpdateCheck.Never)]
		public string Bonus2Id
		{
			get
			{
				return this.bonus2Id;
			}
			set
			{
				this.bonus2Id = value;
			}
		}
		
		/// <summary>
		/// Nullable nvarchar(20), holding the id that goes with the rebate.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(DbType="nvarchar(20) NULL", UpdateCheck=UpdateCheck.Never)]
		public string RebateId
		{
			get
			{
				return this.rebateId;
			}
			set
			{
				this.rebateId = value;
			}
		}
    }
}
