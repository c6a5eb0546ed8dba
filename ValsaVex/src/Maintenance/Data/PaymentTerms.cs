/*
 * Maps tblPaymentTerms and converts an incoming PaymentTerm into a row ready to store.
 * PaymentTermsSelector in the companion file projects rows back the other way. Nullable Days,
 * Months and DayOfMonth columns let a term be given by any mix of day, month and day-of-month
 * values.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.Maintenance.Data
{
    [Table(Name = "tblPaymentTerms")]
    public class PaymentTerms
    {
        [Column(IsDbGenerated = true, IsPrimaryKey = true, UpdateCheck = UpdateCheck.Never)]
        public int Id { get; set; }

        [Column(DbType = "nvarchar(255) NOT NULL", UpdateCheck = UpdateCheck.Never)]
        public string Name { get; set; }



        [Column(DbType = "smallint NULL", UpdateCheck = UpdateCheck.Never)]
        public short? Days { get; set; }

        [Column(DbType = "tinyint NULL", UpdateCheck = UpdateCheck.Never)]
        public byte? Months { get; set; }

        [Column(DbType = "tinyint NULL", UpdateCheck = UpdateCheck.Never)]
        public byte? DayOfMonth { get; set; }

        [Column(DbType = "datetime NOT NULL DEFAULT(GETDATE())", UpdateCheck = UpdateCheck.Never)]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Months and DayOfMonth arrive as shorts and are cut to their first byte. On a
        /// little-endian machine 12 stays 12, but 300 (0x012C) becomes 44 and -1 becomes 255.
        /// </summary>
        public static PaymentTerms Parse(PaymentTerm paymentTerm)
        {
            var terms = new PaymentTerms
            {
                Id = paymentTerm.Id,
                Name = paymentTerm.Name,
                Days = paymentTerm.Days,
                Months = paymentTerm.Months != null ? BitConverter.GetBytes(paymentTerm.Months.Value)[0] : (byte?)null,
                DayOfMonth = paymentTerm.DayOfMonth != null ? BitConverter.GetBytes(paymentTerm.DayOfMonth.Value)[0] : (byte?)null,
                CreateDate = DateTime.Now,
            };
            return terms;
        }
    }
}
