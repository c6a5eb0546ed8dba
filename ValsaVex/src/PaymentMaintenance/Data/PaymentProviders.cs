/*
 * Maps tblPaymentProviders, one row per payment gateway account, and offers an id filter as an
 * expression tree. Provider copies Name, Currency, IsCompany and both keys out of a row when it is
 * constructed.
 */
using System;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;

namespace ValsaVex.PaymentMaintenance.Data
{
    [Table(Name = "tblPaymentProviders")]
    public class PaymentProviders
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, UpdateCheck = UpdateCheck.Never)]
        public int Id { get; set; }

        [Column(DbType = "nvarchar(255) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Name { get; set; }

        [Column(DbType = "nvarchar(MAX) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Key1 { get; set; }

        /// <summary>
        /// Key2 is the only nullable text column; PxProvider exposes it as Key, which
        /// PxPayClient.GetUri rejects when it is null or empty.
        /// </summary>
        [Column(DbType = "nvarchar(MAX) NULL", UpdateCheck = UpdateCheck.Never)]
        public string Key2 { get; set; }

        [Column(DbType = "nvarchar(50) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Currency { get; set; }

        [Column(DbType = "bit NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public bool IsCompany { get; set; }
    }

    public static class PaymentProvidersPredicate
    {
        internal static Expression<Func<PaymentProviders, bool>> isIdExists(int id)
        {
            return i => i.Id == id;
        }
    }
}
