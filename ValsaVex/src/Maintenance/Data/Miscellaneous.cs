/*
 * Maps the Miscellaneous table, which holds Cat2Head, Cat3Head and Cat4Head text, a phone number
 * pattern and a tax amount, and exposes a projection that fetches just the pattern.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    [Table]
    public class Miscellaneous
    {
        [Column(DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Cat2Head { get; set; }

        [Column(DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Cat3Head { get; set; }

        [Column(DbType = "nvarchar(20) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Cat4Head { get; set; }

        [Column(DbType = "nvarchar(300) NULL", UpdateCheck = UpdateCheck.Never)]
        public string PhoneNumberRegEx { get; set; }

        /// <summary>
        /// The column is nullable, so LINQ to SQL stores it in this private field and TaxAmnt
        /// reports null as 0; any value set through TaxAmnt is written as non-null.
        /// </summary>
        [Column(Name = "Tax_Amnt", DbType = "money NULL", UpdateCheck = UpdateCheck.Never)]
        private decimal? _taxAmnt;

        public decimal TaxAmnt { get { return _taxAmnt ?? 0m; } set { _taxAmnt = value; } }

        #region Public Static Methods

        public static Expression<Func<Miscellaneous, string>> GetMobileNoRegexPattern()
        {
            return (d => d.PhoneNumberRegEx);
        }
        #endregion
    }
}
