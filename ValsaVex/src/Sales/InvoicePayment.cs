/*
 * Represents one payment applied to an invoice and builds it from a SalePay row. Parse resolves
 * the payment type from a supplied lookup list or from the row's own PayTypes. InvoicePaymentFunc
 * supplies delegates for filtering and selecting payments in LINQ queries.
 */
namespace ValsaVex.Sales
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using ValsaVex.Maintenance;
    using ValsaVex.Sales.Data;
    using ValsaVex.Maintenance.Data;

    [Serializable]
    public class InvoicePayment
    {
        public Payment Payment { get; set; }

        public DateTime Date { get; set; }

        public Branch Branch { get; set; }

        public decimal Amount { get; set; }

        public ExtractStatus ExtractStatus { get; set; }

        public InvoicePayment()
        {
            this.Payment = new Payment();
            this.Branch = new Branch();
            this.Data = new EntityData();
        }

        public EntityData Data { get; set; }

        public string SaleAdjInvoice { get; set; }

        public static InvoicePayment Parse(SalePay data, IList<PayTypes> payTypeData = null)
        {
            data.ThrowIfNull<ArgumentNullException>("data");

            // A row whose IsPayExtracted is null is treated as Awaiting; a stored number is cast
            // straight to the enum.
            var extractStatus = ExtractStatus.Awaiting;

            if (data.IsPayExtracted.HasValue)
            {
                extractStatus = (ExtractStatus)data.IsPayExtracted.Value;
            }

            // DatePaid must have a value here, or reading .Value throws.
            var payment = new InvoicePayment()
            {
                Date = data.DatePaid.Value
            };
            payment.Branch = new Branch()
            {
                Name = data.SaleLocation
            };

            payment.Amount = data.PayAmt;
            payment.ExtractStatus = extractStatus;
            payment.SaleAdjInvoice = data.SaleAdjInvoice;
            // The source row is kept in Data alongside the mapped fields.
            payment.Data.Add(data);

            var payTypeName = data.PayType;
            Payment p = null;
            // When a non-empty lookup list is passed, only that list is searched. The row's
            // PayTypes is not used as a fallback even if no name matches. SingleOrDefault throws
            // if two entries share the name.
            if (payTypeData != null && payTypeData.Count > 0)
            {
                var d = payTypeData.Where(PayTypesPredicate.NameIs(payTypeName).Compile()).SingleOrDefault();

                if (d != null)
                {
                    p = Payment.Parse(d);

                }

            }
            else if(data.PayTypes != null)
            {
                p = Payment.Parse(data.PayTypes);
            }

            // If neither source yields a type, the payment keeps just the raw type name.
            if (p == null)
            {
                p = new Payment()
                {
                    Name = payTypeName
                };
            }

            payment.Payment = p;

            return payment;
        }
        
    }

    /// <summary>
    /// These delegates serve LINQ calls such as InvoiceFunc.PaymentExtractStatusIs, which keeps
    /// Payments matching a given status.
    /// </summary>
    public class InvoicePaymentFunc
    {
        public static Func<InvoicePayment, bool> ExtractStatusIs(ExtractStatus status)
        {
            return d => d.ExtractStatus == status;
        }

        public static Func<InvoicePayment, Branch> GetBranch()
        {
            return d => d.Branch;
        }

        public static Func<InvoicePayment, EntityData> GetData()
        {
            return d => d.Data;
        }
    }
}
