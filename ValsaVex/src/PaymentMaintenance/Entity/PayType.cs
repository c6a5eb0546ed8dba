/*
 * Holds a pay type in the form the maintenance layer works with; PaymentMaintenanceManager fills
 * it from a PayTypes data row and writes it back to one.
 */
using ValsaVex.PaymentMaintenance.Data;
using ValsaVex.PaymentMaintenance.PxPay;

namespace ValsaVex.PaymentMaintenance.Entity
{
    public class PayType : IUnique<int>
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool CreditCardGroup { get; set; }
        public int OrderId { get; set; }
        public bool BigSize { get; set; }
        public string BgColor { get; set; }
        public bool IsRefMandatory { get; set; }
        public string PaymentGroup { get; set; }

        #region SurchargeProperties

        public bool SurchargeActive { get; set; }
        public string SurchargeBarcode { get; set; }
        public SurchargeType SurchargeType { get; set; }
        public double SurchargeRate { get; set; }

        #endregion

        public EFTPOSType EFTPOSType { get; set; }

        /// <summary>
        /// Not stored as a single column: on reading, it is derived from the rate rows and the
        /// OnAccount, ZeroValue, Dps and Eftpos fields.
        /// </summary>
        public PayTypeGroup PayTypeGroup { get; set; }
    }
}
