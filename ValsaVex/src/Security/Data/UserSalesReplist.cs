/*
 * Maps a row of UserSALESREPlist with its contact, SMS, date-format and tax settings. Non-key
 * columns use UpdateCheck.Never, so updates are not checked for concurrent changes.
 */
namespace ValsaVex.Security.Data
{
    using System.Data.Linq.Mapping;

    [Table(Name = "UserSALESREPlist")]
    public class UserSalesReplist
    {
        /// <summary>
        /// An identity primary key, filled in by the database on insert.
        /// </summary>
        [Column(Name = "Code", DbType = "int IDENTITY(1,1) NOT NULL", IsPrimaryKey = true, IsDbGenerated = true)]
        public int Code { get; set; }

        [Column(Name = "LoginCode", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode { get; set; }

        [Column(Name = "NAME", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Name { get; set; }

        [Column(Name = "Address", DbType = "nvarchar(100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Address { get; set; }

        [Column(Name = "Suburb", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Suburb { get; set; }

        [Column(Name = "PCode", DbType = "nvarchar(12) NULL", UpdateCheck = UpdateCheck.Never)]
        public string PCode { get; set; }

        [Column(Name = "HPhone", DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string HPhone { get; set; }

        [Column(Name = "Mobile", DbType = "nvarchar(15) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Mobile { get; set; }

        [Column(Name = "Discontinued", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool Discontinued { get; set; }

        [Column(Name = "SMSUser", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SMSUser { get; set; }

        [Column(Name = "SMSPassword", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SMSPassword { get; set; }

        [Column(Name = "PrimarySMS", DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool PrimarySMS { get; set; }

        [Column(Name = "Email", DbType = "nvarchar(100) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Email { get; set; }

        [Column(Name = "Fax", DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Fax { get; set; }

        [Column(Name = "DateCreated", DbType = "smalldatetime NULL", UpdateCheck = UpdateCheck.Never)]
        public System.DateTime? DateCreated { get; set; }

        /// <summary>
        /// The C# name differs from the column name, DtFmt, so queries use DateTimeFormat and SQL
        /// uses DtFmt.
        /// </summary>
        [Column(Name = "DtFmt", DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string DateTimeFormat { get; set; }

        /// <summary>
        /// Mapped from column TmDif. It is non-nullable on both sides, so a new row inserts 0
        /// unless it is set.
        /// </summary>
        [Column(Name = "TmDif", DbType = "int NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public int TimeDifference { get; set; }

        /// <summary>
        /// The Column attribute sits on this private field rather than on the property, so LINQ to
        /// SQL reads and writes the nullable money value directly and can store NULL.
        /// </summary>
        [Column(Name = "SalesTax", DbType = "money NULL", UpdateCheck = UpdateCheck.Never)]
        private decimal? salesTax;

        /// <summary>
        /// Wraps the nullable field. A NULL column reads as 0m, and setting the property always
        /// stores a non-null value, so once it is set through this property the column is no longer
        /// written as NULL.
        /// </summary>
        public decimal SalesTax
        {
            get { return this.salesTax.GetValueOrDefault(); }
            set { this.salesTax = value; }
        }

        [Column(Name = "Contact", DbType = "nvarchar (50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Contact { get; set; }
    }
}
