namespace ValsaVex.Sales
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;

    using CardFile;

    /// <summary>
    /// Serializable because Clone(true) copies through BinaryFormatter. Every object reachable from
    /// an invoice must be serializable too, including whatever InvoiceDetail.Item holds.
    /// </summary>
    [Serializable]
    public class Invoice : ICloneable
    {
        /// <summary>
        /// Set through Total, but read only while the invoice has no lines.
        /// </summary>
        private decimal? total;

        private decimal? totalPayment;

        /// <summary>
        /// Initializes a new instance of the <see cref="Invoice" /> class.
        /// </summary>
        public Invoice()
        {
            this.Details = new List<InvoiceDetail>();

            this.Payments = new List<InvoicePayment>();

            this.Data = new EntityData();
        }

        public string Number { get; set; }

        public DateTime DatedOn { get; set; }

        public DateTime? DueDate { get; set; }

        public Branch Branch { get; set; }

        public Contact Contact { get; set; }

        public string ReferenceId { get; set; }

        public decimal Total
        {
            get
            {
                // When lines are present, the stored total is ignored and the lines' UnitPrice
                // values are summed, so lines of 10 and 5 give 15. No lines gives the stored
                // total, or 0 when none was set. If Details is null and no total was set, Sum
                // throws.
                return (this.Details == null || this.Details.Count == 0) && this.total.HasValue
                           ? this.total.Value
                           : this.Details.AsEnumerable().Sum(d => d.UnitPrice);
            }

            set
            {
                this.total = value;
            }
        }

        public IList<InvoiceDetail> Details { get; set; }

        public decimal TotalPayment
        {
            get
            {
                // Same rule for payments: payments of 30 and 20 give 50 whatever was set. If
                // Payments is null and nothing was set, Sum throws.
                return (this.Payments == null || this.Payments.Count == 0) && this.totalPayment.HasValue
                           ? this.totalPayment.Value
                           : this.Payments.Sum(d => d.Amount);
            }

            set
            {
                this.totalPayment = value;
            }
        }

        public IList<InvoicePayment> Payments { get; set; }

        public ExtractStatus ExtractStatus { get; set; }

        public EntityData Data { get; set; }

        public bool IsSaleAdjustment { get; set; }

        public string TempNotes { get; set; }

        /// <summary>
        /// Indicates whether the this invoice was created from a customer.
        /// Return result parsed from <see cref="InvoiceFunc.IsCustomerInvoice"/>
        /// </summary>
        /// <returns>
        /// Result parsed from <see cref="InvoiceFunc.IsCustomerInvoice"/>
        /// </returns>
        public bool IsCustomerInvoice()
        {
            return InvoiceFunc.IsCustomerInvoice(this);
        }

        /// <summary>
        /// Indicates whether the this invoice was not created from an On Account customer.
        /// Return result parsed from <see cref="InvoiceFunc.IsNotOnAccountCustomerInvoice"/>
        /// </summary>
        /// <returns>
        /// Result parsed from <see cref="InvoiceFunc.IsNotOnAccountCustomerInvoice"/>
        /// </returns>
        public bool IsNotOnAccountCustomerInvoice()
        {
            return InvoiceFunc.IsNotOnAccountCustomerInvoice(this);
        }
 

        /// <summary>
        /// To clone the current instance of the <see cref="Invoice"/> class.
        /// </summary>
        /// <param name="doDeepCopy">
        /// The do Deep Copy.
        /// </param>
        /// <returns>
        /// The cloned object of current invoice.
        /// </returns>
        public object Clone(bool doDeepCopy)
        {
            if (doDeepCopy)
            {
                // A deep copy round-trips through BinaryFormatter in memory, so the copy shares no
                // lists or lines with this invoice.
                BinaryFormatter serializer = new BinaryFormatter();
                var ms = new MemoryStream();
                serializer.Serialize(ms, this);
                ms.Flush();
                ms.Position = 0;
                return serializer.Deserialize(ms);
            }

            // A shallow copy shares the same Details, Payments, Branch, Contact and Data objects.
            // Changing a line in the copy changes it here.
            return MemberwiseClone();
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            return this.Clone(false);
        }
    }
}
