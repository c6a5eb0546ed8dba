/*
 * Maps MBReconcilePayDets. Each row holds a payment type with its system and manual amounts as SQL
 * float, an optional reconcile date, and a MasterCode link to a control row.
 */
using System;
using System.Data.Linq.Mapping;

namespace ValsaVex.Sales.Data
{
    /// <summary>
    /// This class represents in db table 
    /// MBReconcilePayDets
    /// </summary>
    [Table(Name = "MBReconcilePayDets")]
    public class DailyReconciliationPayDetails
    {
        [Column(Name = "Code", DbType = "int IDENTITY(1,1) NOT NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never, IsDbGenerated = true, IsPrimaryKey = true)]
        public int Code { get; set; }

        [Column(Name = "PayType", DbType = "nvarchar(50) NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string PaymentType { get; set; }

        /// <summary>
        /// double maps SQL float, so amounts are stored as binary floating point and are not exact
        /// cents.
        /// </summary>
        [Column(Name = "PayAmt", DbType = "float NOT NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public double PaymentAmount { get; set; }

        [Column(Name = "RecDate", DbType = "datetime NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public DateTime? ReconcileDate { get; set; }

        [Column(Name = "MasterCode", DbType = "int NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public int MasterCode { get; set; }

        /// <summary>
        /// Both the CLR property and the column default to 0, so a row inserted without setting
        /// this value stores 0.
        /// </summary>
        [Column(Name = "ManualPaymentAmount", DbType = "float NOT NULL default(0)", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public double ManualPaymentAmount { get; set; }
    }
}
