/*
 * Maps the PayTypeRates table, one rate per pay type code and month count;
 * PaymentMaintenanceDataManager counts these rows to decide whether a pay type belongs to the
 * CountOfRates group.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace ValsaVex.PaymentMaintenance.Data
{
  [Table(Name="PayTypeRates")]
    public class PayTypeRates
    {
        [Column(Name = "ID", IsDbGenerated = true, IsPrimaryKey = true)]
        public int ID { get; set; }

        [Column(Name = "PayTypeCode")]
        public int PayTypeCode { get; set; }

        [Column(Name = "Months")]
        public int Months { get; set; }

        [Column(Name = "Rates")]
        public decimal Rates { get; set; }
    }
}
