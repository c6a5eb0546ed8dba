/*
 * Maps MBReconcileDetails. Each row stores one denomination with its previous, opening, closing,
 * banked and balance cash as decimal(19,2), and MasterCode links it to a control row.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.Sales.Data
{
    /// <summary>
    /// This table is used to store the denominations during daily reconciliation process
    /// </summary>
    [Table(Name = "MBReconcileDetails")]
    public class DailyReconciliationDetails
    {
        /// <summary>
        /// The identity Code is generated by the database and read back after insert. This column
        /// keeps the default update check.
        /// </summary>
        [Column(Name = "Code", DbType = "int IDENTITY(1,1) NOT NULL", IsPrimaryKey = true,IsDbGenerated = true)]
        public int Code { get; set; }

        /// <summary>
        /// Each cash column is NOT NULL with default 0 and maps to a non-nullable decimal property.
        /// An amount left unset is therefore inserted as 0.
        /// </summary>
        [Column(Name = "Denomination", DbType = "decimal(19, 2) NOT NULL default(0)", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public decimal Denomination { get; set; }

        [Column(Name = "CashPrev", DbType = "decimal(19, 2) NOT NULL default(0)", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public decimal PreviousCash { get; set; }

        [Column(Name = "CashOpen", DbType = "decimal(19, 2) NOT NULL default(0)", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public decimal CashOpen { get; set; }

        [Column(Name = "CashClose", DbType = "decimal(19, 2) NOT NULL default(0)", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public decimal CashClose { get; set; }

        [Column(Name = "CashBank", DbType = "decimal(19, 2) NOT NULL default(0)", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public decimal CashBank { get; set; }

        [Column(Name = "CashBal", DbType = "decimal(19, 2) NOT NULL default(0)", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public decimal CashBalance { get; set; }

        /// <summary>
        /// No Association attribute is declared. Rows are linked to DailyReconciliationControl.Code
        /// only by comparing this value, as DailyReconciliationDetailPredicate.isMasterCodeExists
        /// does.
        /// </summary>
        [Column(Name = "MasterCode", DbType = "int NOT NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public int MasterCode { get; set; }
    }
}
