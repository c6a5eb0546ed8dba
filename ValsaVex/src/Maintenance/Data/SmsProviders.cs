/*
 * Maps the SmsProviders table: a login code, a provider URL, a sender name and the expected
 * success result string, all plain string columns. No member is marked IsPrimaryKey, so LINQ to
 * SQL can query these rows but cannot insert, update or delete them through a DataContext.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance.Data
{
    /// <summary>
    /// The table name is given explicitly and happens to match the class name.
    /// </summary>
    [Table(Name = "SmsProviders")]

    public class SmsProviders
    {
        private string loginCode;
        private string providerUrl;
        private string sender;
        private string successResult;

        /// <summary>
        /// NOT NULL; the setter accepts null, but saving a null would fail at the database.
        /// </summary>
        [Column(Name = "LoginCode", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string LoginCode
        {
            get
            {
                return this.loginCode;
            }
            set
            {
                this.loginCode = value;
            }
        }

        /// <summary>
        /// nvarchar(4000) is the largest fixed nvarchar length, so the URL is stored without
        /// truncation up to that size.
        /// </summary>
        [Column(Name = "ProviderUrl", DbType = "nvarchar(4000) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string ProviderUrl
        {
            get
            {
                return this.providerUrl;
            }
            set
            {
                this.providerUrl = value;
            }
        }

        [Column(Name = "Sender", DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Sender
        {
            get
            {
                return this.sender;
            }
            set
            {
                this.sender = value;
            }
        }

        /// <summary>
        /// The only nullable column here; it may be absent for a provider.
        /// </summary>
        [Column(Name = "SuccessResult", DbType = "nvarchar(50) NULL", UpdateCheck = UpdateCheck.Never)]
        public string SuccessResult
        {
            get
            {
                return this.successResult;
            }
            set
            {
                this.successResult = value;
            }
        }
    }
}
