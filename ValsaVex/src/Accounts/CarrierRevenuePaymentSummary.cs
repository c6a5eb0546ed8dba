/*
 * Turns invoices into carrier revenue payments and writes extract status back onto the matching
 * sale detail rows. BuildSummary groups invoices by date and branch, then by carrier account name.
 * It adds one InvoicePayment for each positive received amount on a phone plan sale detail that
 * passes the optional status and date filters, then groups the payments by name or group name and
 * date. UpdateExtractStatus takes such a summary and reads the sale detail ids carried in each
 * payment's Data. It loads those rows and sets each amount's extract flag where that amount's date
 * falls on the payment's day. Both paths use the same received date, with the invoice date as
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Purchasing.Data;
using ValsaVex.Data;
using ValsaVex.Sales;
using System.Linq.Expressions;
using ValsaVex.Sales.Data;
using ValsaVex.Linq;
using System.Transactions;
using ValsaVex.Maintenance;

namespace ValsaVex.Accounts
{
    public class CarrierRevenuePaymentSummary : ValsaVex.Accounts.PaymentSummary
    {
        /// <summary>
        /// Set only by the constructor that takes a list; every ToList overload builds from it.
        /// </summary>
        IList<Invoice> _invoices;

        public CarrierRevenuePaymentSummary()
            : base()
        {

        }

        /// <summary>
        /// A null list throws. The list is kept by reference, so later changes to it show up in the
        /// next ToList call.
        /// </summary>
        public CarrierRevenuePaymentSummary(IList<Invoice> invoices)
        {
            invoices.ThrowIfNull<ArgumentNullException>("invoices");
            _invoices = invoices;
        }

        /// <summary>
        /// Every call rebuilds the summary, and nothing is cached. With no status or date range,
        /// every positive received amount becomes a payment.
        /// </summary>
        public IList<Invoice> ToList()
        {
            IList<Invoice> summary = this.BuildSummary(_invoices);
            return summary;
        }

        /// <summary>
        /// Keeps only amounts whose own extract status equals status.
        /// </summary>
        public IList<Invoice> ToList(ExtractStatus status)
        {
            IList<Invoice> summary = this.BuildSummary(_invoices, status);
            return summary;
        }

        /// <summary>
        /// The range is compared by calendar day and is inclusive at both ends. For example, with
        /// an end date of 31 March, a commission received on 31 March at 23:00 is included.
        /// </summary>
        public IList<Invoice> ToList(ExtractStatus status, DateTime startDate, DateTime endDate)
        {
            IList<Invoice> summary = this.BuildSummary(_invoices, status, startDate, endDate);
            return summary;
        }

        /// <summary>
        /// FIType is only passed on to LogUpdateStatus, which runs only when isOnlyUpdateStatus is
        /// true and currentUser is set.
        /// </summary>
        public override void UpdateExtractStatus(IList<Invoice> summary, ExtractStatus status, 
            bool isOnlyUpdateStatus = false, ValsaVex.Security.User currentUser = null, string FIType = "")
        {
            summary.ThrowIfNull<ArgumentNullException>("summary");
            // An empty summary returns without touching the database.
            if (summary == null || summary.Count == 0)
                return;

            // Several payments built from one detail carry copies of the same Data, so the ids
            // taken from SaleDetails entries are de-duplicated before loading.
            var entityData = ExtractEntityData(summary);

            var saleDetailTableName = typeof(SaleDetails).GetTableName();

            var saleDetailIds = entityData.Where(d => d.Key == saleDetailTableName).SelectMany(d => d.Value).Distinct().ToList();
            if (saleDetailIds.Count == 0)
                return;

            var saleDetails = new List<SaleDetails>();
            // The rows are read under a no-lock transaction that is separate from the write scope
            // opened later.
            using (DataManager.CreateNoLockTransaction())
            {
                // Above 2000 ids, the list is split with PartitionToSize(2000), each part is
                // queried on its own and the rows are appended. At 2000 ids or fewer, a single
                // query is made.
                if (saleDetailIds.Count > 2000)
                {
                    var saleDetailIdsList = saleDetailIds.PartitionToSize(2000);
                    foreach (var list in saleDetailIdsList)
                    {
                        saleDetails.AddRange(
                            this.SaleDetailRepository.SelectAll(SaleDetailsPredicate.IdsAre(list))
                        );
                    }
                }
                else 
                {
                    saleDetails = this.SaleDetailRepository.SelectAll(SaleDetailsPredicate.IdsAre(saleDetailIds)).ToList();
                }
            }
            
            // If none of the ids matched a stored row, there is nothing to update.
            if (saleDetails == null || saleDetails.Count <= 0)
                return;

            // The flag columns store the status as its integer value.
            var statusValue = (int)status;
            // All flag updates share one scope, so a failure before Complete undoes the changes
            // already submitted for earlier invoices.
            using (TransactionScope scope = new TransactionScope())
            {
                //Update all the relevant sales detail data extract field
                for (int i = 0, imax = summary.Count; i < imax; i++)
                {
                    var invoice = summary[i];

                    for (int p = 0, pmax = invoice.Payments.Count; p < pmax; p++)
                    {
                        var payment = invoice.Payments[p];

                        // These are the ids copied into this payment from its detail's Data;
                        // payments without SaleDetails entries are skipped.
                        var paymentSaleDetailIds = payment.Data.Where(d => d.Key == typeof(SaleDetails).GetTableName()).SelectMany(d => d.Value).ToList();
                        if (paymentSaleDetailIds.Count == 0)
                            continue;

                        // Ids that did not load are dropped here without error.
                        var paymentSaleDetails = saleDetails.Where(d => paymentSaleDetailIds.Contains(d.Code)).ToList();
                        // A detail that produced several payments, such as a rebate and a
                        // commission, is visited once per payment. Each visit sets only the fields
                        // dated on that payment's day, so a field can be set again by a later
                        // payment on the same day.
                        for (int d = 0, dmax = paymentSaleDetails.Count; d < dmax; d++)
                        {
                            // A field is flagged only when its amount is positive and its received
                            // date falls on the payment's calendar day. For example, a commission
                            // received on 3 March at 14:05 matches a payment dated 3 March. With no
                            // received date, the invoice date is used, as when the payment was built.
                            // Fields that fail either test keep their status.
                            var saleDetail = paymentSaleDetails[d];

                            //Update the rebate extract field
                            if ((saleDetail.RebateDate.HasValue ? saleDetail.RebateDate.Value.Date : invoice.DatedOn.Date) == payment.Date.Date && saleDetail.RebateRecAmt > decimal.Zero)
                                saleDetail.IsRebateRecAmtExtracted = statusValue;
                            if ((saleDetail.CommDate.HasValue ? saleDetail.CommDate.Value.Date : invoice.DatedOn.Date) == payment.Date.Date && saleDetail.CommRecAmt > decimal.Zero)
                                saleDetail.IsCommissionRecAmtExtracted = statusValue;
                            if ((saleDetail.Bonus1ReceiveDate.HasValue ? saleDetail.Bonus1ReceiveDate.Value.Date : invoice.DatedOn.Date) == payment.Date.Date && saleDetail.BonusRecAmt1 > decimal.Zero)
                                saleDetail.IsBonus1RecAmtExtracted = statusValue;
                            if ((saleDetail.Bonus2ReceiveDate.HasValue ? saleDetail.Bonus2ReceiveDate.Value.Date : invoice.DatedOn.Date) == payment.Date.Date && saleDetail.BonusRecAmt2 > decimal.Zero)
                                saleDetail.IsBonus2RecAmtExtracted = statusValue;
                            if ((saleDetail.AddDedDate1.HasValue ? saleDetail.AddDedDate1.Value.Date : invoice.DatedOn.Date) == payment.Date.Date && saleDetail.AddDedRecAmt1 > decimal.Zero)
                                saleDetail.IsAddDed1RecAmtExtracted = statusValue;
                            if ((saleDetail.AddDedDate2.HasValue ? saleDetail.AddDedDate2.Value.Date : invoice.DatedOn.Date) == payment.Date.Date && saleDetail.AddDedRecAmt2 > decimal.Zero)
                                saleDetail.IsAddDed2RecAmtExtracted = statusValue;
                            if ((saleDetail.AddDedDate3.HasValue ? saleDetail.AddDedDate3.Value.Date : invoice.DatedOn.Date) == payment.Date.Date && saleDetail.AddDedRecAmt3 > decimal.Zero)
                                saleDetail.IsAddDed3RecAmtExtracted = statusValue;
                        }
                    }

                    // Changes are submitted once per invoice, still inside the scope.
                    this.Context.SubmitChanges();
                }

                // Only here do the submitted flag changes become permanent.
                scope.Complete();
            }

            // Logging runs after the scope has completed, so a logging failure cannot undo the
            // status change.
            if (isOnlyUpdateStatus && currentUser != null)
            {
                this.LogUpdateStatus(summary.ToList(), status, currentUser, FIType);
            }
        }

        /// <summary>
        /// The steps run in this order so that payments are attached to the already grouped
        /// invoices and then grouped themselves. The first grouping is always given
        /// ExtractStatus.Awaiting, whatever status was asked for.
        /// </summary>
        IList<Invoice> BuildSummary(IList<Invoice> invoices, ExtractStatus? status = default(ExtractStatus?),
            DateTime? startDate = default(DateTime?), DateTime? endDate = default(DateTime?))
        {
            var summary = SummaryHelper.GroupByDateAndBranch(invoices, null, ExtractStatus.Awaiting);
            summary = SummaryHelper.GroupByCarrierAccountName(summary, null);
            summary = this.BuildPaymentsFromInvoiceDetails(summary, status, startDate, endDate);
            summary = this.GroupPaymentsByNameOrGroupNameAndDate(summary);
            return summary;
        }

        IList<Invoice> BuildPaymentsFromInvoiceDetails(IList<Invoice> invoices, ExtractStatus? status = default(ExtractStatus?),
            DateTime? startDate = default(DateTime?), DateTime? endDate = default(DateTime?))
        {
            // Gathers the payment type of each phone plan sale detail's carrier, skipping carriers
            // with no payment type set. The types are loaded into a PaymentList when at least one
            // is found.
            var paymentMethods = invoices.SelectMany(d => d.Details)
                            .Where(InvoiceDetailFunc.IsPhonePlanSale)
                            .Select(InvoiceDetailFunc.GetPhoneCarrier)
                            .Where(PhoneCarrierFunc.PaymentTypeIsSet(true))
                            .Select(PhoneCarrierFunc.GetPaymentType())
                            .ToList();

            if (paymentMethods != null && paymentMethods.Count > 0)
            {
                var paymentMethodManager = new PaymentList();
                paymentMethodManager.LoadPayment(paymentMethods);
            }

            for (int i = 0, imax = invoices.Count; i < imax; i++)
            {
                var invoice = invoices[i];

                var branch = invoice.Branch;
                // Only phone plan sale details produce payments; other details are ignored.
                var details = invoice.Details.Where(InvoiceDetailFunc.IsPhonePlanSale).ToList();
                for (int d = 0, dmax = details.Count; d < dmax; d++)
                {
                    var detail = details[d];

                    // All payments built from this detail share its carrier's payment type and the
                    // invoice's branch.
                    var paymentType = InvoiceDetailFunc.GetPhoneCarrier(detail).PaymentType;
                    var renumeration = InvoiceDetailFunc.GetPhonePlanSale(detail).PhonePlan.Renumeration;

                    #region Rebate Payments

                    // Example: a rebate of 50 received on 2 May, with status Awaiting and a range
                    // starting 1 May, gives a payment of 50 dated 2 May. A rebate of 0, or a
                    // different status, gives no payment. With no received date, the invoice date
                    // is tested instead.
                    var paymentDate = renumeration.ReceivedRebateDate.HasValue ? renumeration.ReceivedRebateDate.Value : invoice.DatedOn;
                    var isPaymentSet = renumeration.ReceivedRebate > decimal.Zero;
                    // A null status accepts any status, and a missing start or end date leaves
                    // that side of the range open.
                    var isStatus = status.HasValue ? renumeration.ReceivedRebateExtractStatus == status.Value : true;
                    var isInStartDate = startDate.HasValue ? paymentDate.Date >= startDate.Value.Date : true;
                    var isInEndDate = endDate.HasValue ? paymentDate.Date <= endDate.Value.Date : true;
                    if (isPaymentSet && isStatus && isInStartDate && isInEndDate)
                    {
                        var payment = new InvoicePayment()
                        {
                            Branch = branch,
                            Date = paymentDate,
                            Payment = paymentType,
                            Amount = renumeration.ReceivedRebate,
                            ExtractStatus = renumeration.ReceivedRebateExtractStatus
                        };
                        // Copying the detail's Data is what later lets UpdateExtractStatus find
                        // this detail's row again.
                        payment.Data.AddRange(detail.Data);

                        invoice.Payments.Add(payment);
                    }
                    #endregion

                    #region Commission Payments

                    paymentDate = renumeration.ReceivedCommissionDate.HasValue ? renumeration.ReceivedCommissionDate.Value : invoice.DatedOn;
                    isPaymentSet = renumeration.ReceivedCommission > decimal.Zero;
                    isStatus = status.HasValue ? renumeration.ReceivedCommissionExtractStatus == status.Value : true;
                    isInStartDate = startDate.HasValue ? paymentDate.Date >= startDate.Value.Date : true;
                    isInEndDate = endDate.HasValue ? paymentDate.Date <= endDate.Value.Date : true;
                    if (isPaymentSet && isStatus && isInStartDate && isInEndDate)
                    {
                        var payment = new InvoicePayment()
                        {
                            Branch = branch,
                            Date = paymentDate,
                            Payment = paymentType,
                            Amount = renumeration.ReceivedCommission,
                            ExtractStatus = renumeration.ReceivedCommissionExtractStatus
                        };
                        payment.Data.AddRange(detail.Data);
                        invoice.Payments.Add(payment);
                    }
                    #endregion

                    #region Bonus 1 Payments

                    paymentDate = renumeration.ReceivedBonus1Date.HasValue ? renumeration.ReceivedBonus1Date.Value : invoice.DatedOn;
                    isPaymentSet = renumeration.ReceivedBonus1 > decimal.Zero;
                    isStatus = status.HasValue ? renumeration.ReceivedBonus1ExtractStatus == status.Value : true;
                    isInStartDate = startDate.HasValue ? paymentDate.Date >= startDate.Value.Date : true;
                    isInEndDate = endDate.HasValue ? paymentDate.Date <= endDate.Value.Date : true;
                    if (isPaymentSet && isStatus && isInStartDate && isInEndDate)
                    {
                        var payment = new InvoicePayment()
                        {
                            Branch = branch,
                            Date = paymentDate,
                            Payment = paymentType,
                            Amount = renumeration.ReceivedBonus1,
                            ExtractStatus = renumeration.ReceivedBonus1ExtractStatus
                        };
                        payment.Data.AddRange(detail.Data);
                        invoice.Payments.Add(payment);
                    }
                    #endregion

                    #region Bonus 2 Payments

                    paymentDate = renumeration.ReceivedBonus2Date.HasValue ? renumeration.ReceivedBonus2Date.Value : invoice.DatedOn;
                    isPaymentSet = renumeration.ReceivedBonus2 > decimal.Zero;
                    isStatus = status.HasValue ? renumeration.ReceivedBonus2ExtractStatus == status.Value : true;
                    isInStartDate = startDate.HasValue ? paymentDate.Date >= startDate.Value.Date : true;
                    isInEndDate = endDate.HasValue ? paymentDate.Date <= endDate.Value.Date : true;
                    if (isPaymentSet && isStatus && isInStartDate && isInEndDate)
                    {
                        var payment = new InvoicePayment()
                        {
                            Branch = branch,
                            Date = paymentDate,
                            Payment = paymentType,
                            Amount = renumeration.ReceivedBonus2,
                            ExtractStatus = renumeration.ReceivedBonus2ExtractStatus
                        };
                        payment.Data.AddRange(detail.Data);
                        invoice.Payments.Add(payment);
                    }
                    #endregion

                    #region Other Payments

                    // Each entry in Others becomes its own payment, under the same amount, status
                    // and date tests as the fixed amounts.
                    var otherPaymentsCount = renumeration.Others.Count;
                    for (int o = 0; o < otherPaymentsCount; o++)
                    {
                        var other = renumeration.Others[o];

                        paymentDate = other.ReceivedDate.HasValue ? other.ReceivedDate.Value : invoice.DatedOn;
                        isPaymentSet = other.ReceivedAmount > decimal.Zero;
                        isStatus = status.HasValue ? other.ReceivedExtractStatus == status.Value : true;
                        isInStartDate = startDate.HasValue ? paymentDate.Date >= startDate.Value.Date : true;
                        isInEndDate = endDate.HasValue ? paymentDate.Date <= endDate.Value.Date : true;
                        if (isPaymentSet && isStatus && isInStartDate && isInEndDate)
                        {
                            var payment = new InvoicePayment()
                            {
                                Branch = branch,
                                Date = paymentDate,
                                Payment = paymentType,
                                Amount = other.ReceivedAmount,
                                ExtractStatus = other.ReceivedExtractStatus
                            };
                            payment.Data.AddRange(detail.Data);
                            invoice.Payments.Add(payment);
                        }
                    }

                    #endregion
                }
            }

            // Returns the same list it was given, with payments appended to its invoices.
            return invoices;
        }

        /// <summary>
        /// Invoices whose Payments is null add nothing. Each payment's Data is appended as it is,
        /// duplicates included; de-duplication happens in UpdateExtractStatus.
        /// </summary>
        EntityData ExtractEntityData(IList<Invoice> summary)
        {
            var entityData = new EntityData();
            for (int i = 0, imax = summary.Count; i < imax; i++)
            {
                var invoice = summary[i];
                for (int p = 0, pmax = invoice.Payments == null ? 0 : invoice.Payments.Count; p < pmax; p++)
                {
                    var payment = invoice.Payments[p];
                    entityData.AddRange(payment.Data);
                }
            }

            return entityData;
        }
    }
}
