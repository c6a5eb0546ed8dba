/*
 * Records a phone plan sold on an invoice line, together with its stock item, SIM and number.
 */
namespace ValsaVex.Sales
{
    using System;
    using ValsaVex.Inventory;
    using ValsaVex.Maintenance;

    [Serializable]
    public class PhonePlanSale
    {
        public PhonePlan PhonePlan { get; set; }

        public ProductStock Item { get; set; }

        public string Sim { get; set; }

        public string MobileNumber { get; set; }

        public DateTime? ActiveDate { get; set; }

        public ExtractStatus ExtractStatus { get; set; }

        /// <summary>
        /// This differs from ExtractStatus: the Awaiting filter in InvoiceFunc checks this one,
        /// while revenue filtering checks ExtractStatus.
        /// </summary>
        public ExtractStatus SaleExtractStatus { get; set; }

    }
}
