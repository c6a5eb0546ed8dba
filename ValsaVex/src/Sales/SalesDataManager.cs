/*
 * Handles payment data for sales invoices. It looks up sale control rows by invoice number, totals
 * and checks payments, adds and edits payment rows, and builds per-branch banking summaries. Every
 * query goes through the inherited ClientContext. Adding or editing a payment submits the payment
 * row, then recalculates SaleControl.TotalPaymentAmount from the sum of that invoice's SalePays,
 * then writes log rows, all inside one TransactionScope. Nothing from those steps commits unless
 * every step reaches Complete. The user, branch, screen and super-user values from the base
 * constructor fill the log entries, with fallbacks when they are blank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Sales.Data;
using System.Transactions;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.LogActivities;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Security;
using LinqKit;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        private LogActivities.LogDataManager logdatamanager;
        private LogError.ErrorLogDataManager errorlogdatamanager;
        /// <summary>
        /// Each constructor forwards its arguments to DataManager. Only the four-argument form
        /// supplies the branchcode, screenname and superuserid values that the add and edit methods
        /// put into their log entries.
        /// </summary>
        public SalesDataManager()
            : base()
        {
            logdatamanager = new LogActivities.LogDataManager();
        }
        public SalesDataManager(string username)
            : base(username)
        {
            logdatamanager = new LogActivities.LogDataManager();
        }
        public SalesDataManager(string username, string branchcode, string screenname, string superuserid)
            : base(username, branchcode, screenname, superuserid)
        {
            logdatamanager = new LogActivities.LogDataManager();
        }
        /// <summary>
        /// Queries the numbers in chunks of at most maxChunkSize and joins the results in chunk
        /// order. For example, 5000 numbers give loopCount 5000/2098+1 = 3 and skip offsets 0, 2098
        /// and 4196, so the last chunk holds 804 numbers. The numbers sequence is enumerated once
        /// for Count and again for every chunk, so a lazy sequence is re-evaluated each time.
        /// </summary>
        public IList<SaleControl> GetSaleControlsByInvoiceNumbers(IEnumerable<int> numbers)
        {
            var saleControls = new List<SaleControl>();
            var numbersCount = numbers.Count();
            // An empty input returns an empty list, never null, and no query is run.
            if (numbersCount <= 0) return saleControls;
            const int maxChunkSize = 2098;
            var context = ClientContext;
            var loopCount = (numbersCount / maxChunkSize) + 1;
            for (var a = 0; a < loopCount; a++)
            {
                var ski = a * maxChunkSize;
                // When the count is an exact multiple of the chunk size, for example 4196, the
                // last offset equals the count. In that case the loop does not break and the query
                // runs with an empty chunk.
                if (ski > numbersCount) break;
                var chunkNumbers = numbers.Skip(ski).Take(maxChunkSize).ToList();
                var invNumbers = context.SaleControls.Where(SaleControlPredicate.InvoiceNumbersAre(chunkNumbers)).ToList();
                saleControls.AddRange(invNumbers);
            }

            return saleControls;
        }
        /// <summary>
        /// Returns true when the new payment is allowed. It returns false when the invoice is not
        /// found, or when earlier payments exist and adding the new one would exceed
        /// TotalSalePrice. For example, with a total of 100 and 60 already paid, a payment of 50
        /// gives 110 &gt; 100, so false, while a payment of 40 gives exactly 100, so true. When
        /// nothing has been paid yet, any amount passes.
        /// </summary>
        public bool CheckForOverPaymentByInvoiceNumber(int invoiceNumber, decimal currentpaymentvalue)
        {
            var context = ClientContext;
            // The int is turned into a string here and GetSaleControlByInvoiceNumber parses it
            // back.
            var invoicedata = GetSaleControlByInvoiceNumber(invoiceNumber.ToString());
            if (invoicedata != null)
            {
                var totalinvoiceprice = invoicedata.TotalSalePrice;
                var totalpaymentmadeforprice = GetPaymentsPaidTotalAmount(invoiceNumber);

                if (totalpaymentmadeforprice > 0 && ((totalpaymentmadeforprice + currentpaymentvalue) > totalinvoiceprice))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns null when the text is not a valid int, when no row matches, or when the query
        /// throws. The exception is caught and only its message is read, so callers cannot tell
        /// these cases apart.
        /// </summary>
        public SaleControl GetSaleControlByInvoiceNumber(string invoiceNumber)
        {
            SaleControl salecontrol = null;
            var saleInvoice = new List<int>();
            var context = ClientContext;

            int invoicenumbertoint;
            if (int.TryParse(invoiceNumber, out invoicenumbertoint))
            {
                saleInvoice.Add(invoicenumbertoint);
                try
                {
                    salecontrol = context.SaleControls.Where(SaleControlPredicate.InvoiceNumbersAre(saleInvoice)).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    ex.Message.ToString();
                }
            }
            return salecontrol;
        }
        /// <summary>
        /// Returns the sum of PayAmt over every SalePay for the invoice, or zero when there are
        /// none. Any query failure is rethrown as an ApplicationException whose message starts with
        /// "Please check the payments".
        /// </summary>
        public decimal GetPaymentsPaidTotalAmount(int invoicenumber)
        {
            decimal? totalpaymentamount = null;
            totalpaymentamount = decimal.Zero;
            try
            {
                var context = ClientContext;
                // Casting to decimal? makes the sum of an empty set come back as null instead of
                // throwing. The next line turns that null into zero.
                totalpaymentamount = context.SalePays.Where(SalePayPredicate.InvoiceNumberIs(invoicenumber)).Sum(i => (decimal?)i.PayAmt);

                totalpaymentamount = (totalpaymentamount.HasValue) ? (totalpaymentamount.Value) : (decimal.Zero);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("{0} {1}", "Please check the payments", ex.Message));
            }
            return totalpaymentamount.Value;
        }
        /// <summary>
        /// Finds the payment by invoice and Id and overwrites the fields copied below.
        /// CreditPayment, Fee, CreditCardLastDigits, PaymentReceiptText and Createddate are not
        /// copied, so they keep their stored values. The method then saves, refreshes the invoice
        /// total, logs the change and returns a Payment. It returns null when no matching row
        /// exists or when any step inside the inner try throws.
        /// </summary>
        public Payment EditPaymentEntry(SalePay dbsalepaymodel, PaymentDeviceDetails paydevice = null)
        {
            var context = ClientContext;
            var modalresult = dbsalepaymodel;
            var codesaleorderno = modalresult.Invoice;
            var paycodeid = modalresult.Id;
            TransactionScope txn = null;
            using (txn = new TransactionScope())
            {
                // SingleOrDefault throws if more than one row has this invoice and Id. That
                // happens outside the inner try, so the exception leaves the method and the scope
                // is disposed without completing.
                var result = context.SalePays.Where(SalePayPredicate.InvoiceNumberIs(codesaleorderno)).Where(SalePayPredicate.CodeIs(paycodeid)).SingleOrDefault();
                if (result != null && result.Id > 0)
                {
                    result.IsPayExtracted = modalresult.IsPayExtracted;
                    result.Months = modalresult.Months;
                    result.PayAmt = modalresult.PayAmt;
                    result.PaymentGatewayTaxReferenace = modalresult.PaymentGatewayTaxReferenace;
                    result.PaymentProviderId = modalresult.PaymentProviderId;
                    result.PayType = modalresult.PayType;
                    result.ReconciledDate = modalresult.ReconciledDate;
                    result.ReconcileMasterRecord = modalresult.ReconcileMasterRecord;
                    result.Referenace = modalresult.Referenace;
                    result.SaleAdjInvoice = modalresult.SaleAdjInvoice;
                    result.SaleLocation = modalresult.SaleLocation;
                    result.SeqNo = modalresult.SeqNo;
                    result.Tender = modalresult.Tender;
                    result.TillId = modalresult.TillId;
                    result.DPSTextReferenace = modalresult.DPSTextReferenace;
                    result.PaymentStatus = modalresult.PaymentStatus;
                    result.DatePaid = modalresult.DatePaid;

                    // LastUpdated is stored in local time and ModifiedDateUTC in UTC.
                    result.LastUpdated = DateTime.Now;
                    result.ModifiedDateUTC = System.DateTime.UtcNow;
                    #region Return Model Values
                    try
                    {
                        // The edit is submitted first so that the Sum below reads the updated
                        // PayAmt.
                        context.SubmitChanges();

                        // The edited row belongs to this invoice, so the set is never empty and
                        // the non-nullable Sum does not fail.
                        var payamt = context.SalePays.Where(SalePayPredicate.InvoiceNumberIs(codesaleorderno)).Sum(i => i.PayAmt);
                        var salecontrol = context.SaleControls.Where(SaleControlPredicate.InvoiceNumberIs(Convert.ToString(codesaleorderno))).SingleOrDefault();
                        // When no sale control with a positive Code exists, the payment edit still
                        // commits, but no invoice total is changed.
                        if (salecontrol != null && salecontrol.Code > 0)
                        {
                            salecontrol.TotalPaymentAmount = payamt;
                            salecontrol.LastUpdated = DateTime.Now;
                            salecontrol.ModifiedDateUTC = System.DateTime.UtcNow;
                            context.SubmitChanges();
                        }

                        // The log entry describes the edited row, uses the Sales screen type and
                        // an empty branch, and records "Api" as the user when username is blank.
                        var logmodel = LogActivityExtension.LogEntryAction(LogAction.EditPaymentForInvoice, GlobalEnumerationSettings.ScreenType.Sales,
                            string.Format("{0} ", LogActivityExtension.SalePayLogDetails(result)), GlobalEnumerationSettings.GlobalReasonType.Edit, !string.IsNullOrWhiteSpace(username) ? username : "Api", "",
                            !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                        if (logmodel != null)
                        {
                            context.LogFiles.InsertOnSubmit(logmodel);
                            context.SubmitChanges();
                        }

                        // A device-information log row is written only when the caller passes
                        // payment device details.
                        if (paydevice != null)
                        {
                            var deviceinformation = LogActivityExtension.LogEntryAction(LogAction.DeviceInformation,
                                                                !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                            LogActivityExtension.PaymentDeviceInformationLog(paydevice),
                                                            GlobalEnumerationSettings.GlobalReasonType.Add,
                                                            !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                                            !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                                            !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                            context.LogFiles.InsertOnSubmit(deviceinformation);
                            context.SubmitChanges();
                        }
                        // Complete is called only after every submit has succeeded. The commit
                        // itself happens when the using block disposes the scope as the method
                        // returns below.
                        txn.Complete();

                        // In the ternaries for LastUpdated and ReconciledDate, the null branch
                        // assigns null and yields it, so the stored value passes through
                        // unchanged. PaymentTypeid is always 0, and a missing TillId becomes 0. A
                        // missing Createddate is reported as the current local time.
                        var returnresult = new Payment
                        {
                            Code = result.Id,
                            Invoice = result.Invoice.ToString(),
                            BranchLocation = result.SaleLocation,
                            PaidAmount = result.PayAmt,
                            PaymentType = result.PayType,
                            Months = result.Months,
                            PayExtracted = result.IsPayExtracted,
                            PaymentGatewayid = result.PaymentProviderId,
                            PaymentGatewayReference = result.PaymentGatewayTaxReferenace,
                            PaymentTypeid = 0,
                            PaymentStatus = result.PaymentStatus,
                            LastUpdated = (result.LastUpdated.HasValue) ? (result.LastUpdated.Value) : (result.LastUpdated = null),
                            TenderAmount = result.Tender,
                            Tillid = (short)((result.TillId.HasValue) ? (result.TillId.Value) : (0)),
                            SequenceNumber = result.SeqNo,
                            ReconciledDate = (result.ReconciledDate.HasValue) ? (result.ReconciledDate.Value) : (result.ReconciledDate = null),
                            CreditPayment = result.CreditPayment,
                            DatePaid = result.DatePaid,
                            Fee = result.Fee,
                            DpsReferenceNumber = result.DPSTextReferenace,
                            ReconcileMasterCode = result.ReconcileMasterRecord,
                            ReferanceNote = result.Referenace,
                            AdjustedInvoice = result.SaleAdjInvoice,
                            CredictCardLastDigits = result.CreditCardLastDigits,
                        PaymentReceiptText = (!string.IsNullOrWhiteSpace(result.PaymentReceiptText)) ? (result.PaymentReceiptText) : (string.Empty),
                            CreatedDate = (result.Createddate.HasValue) ? (result.Createddate.Value) : (DateTime.Now),
                        };
                        return returnresult;

                    }
                    catch (Exception)
                    {
                        // Disposing the scope without Complete rolls back every submit made in it,
                        // and execution then falls through to return null.
                        txn.Dispose();
                    }
                    #endregion
                }    
            }
            return null;
        }
        /// <summary>
        /// Inserts the given SalePay with the next sequence number for its invoice, refreshes the
        /// invoice total, writes log rows and returns a Payment built from the inserted row. The
        /// caller's object is the one inserted, so its SeqNo, ModifiedDateUTC and any values the
        /// store fills in on save are visible to the caller afterwards.
        /// </summary>
        public Payment AddPaymentForInvoiceNumber(SalePay dbParsePayModel, PaymentDeviceDetails paydevice = null)
        {
            var context = ClientContext;
            var ParamPayModal = dbParsePayModel;
            TransactionScope txn = null;
            using (txn = new TransactionScope())
            {
                try
                {
                    var tillmax = context.SalePays.Where(SalePayPredicate.InvoiceNumberIs(ParamPayModal.Invoice)).Max(o => (int?)o.SeqNo);
                    // The sequence number is the highest existing SeqNo plus one, or 1 when there
                    // are no payments or the maximum is not positive. For example, existing
                    // numbers 1, 2 and 3 give 4.
                    int totalPayCount = (tillmax.HasValue) ? ((tillmax.Value > 0) ? (tillmax.Value + 1) : 1) : 1;
                    // Convert.ToByte throws once the next number passes 255. The catch below turns
                    // that into a rollback and a null return.
                    ParamPayModal.SeqNo = Convert.ToByte(totalPayCount);
                    ParamPayModal.ModifiedDateUTC = System.DateTime.UtcNow;
                    context.SalePays.InsertOnSubmit(ParamPayModal);
                    context.SubmitChanges();
                    #region Sales Control Payment Update
                    var invoiceno = ParamPayModal.Invoice;
                    // The new row was submitted just above, so this sum already includes it.
                    var sumtotalpaidmount = context.SalePays.Where(SalePayPredicate.InvoiceNumberIs(invoiceno)).Sum(i => i.PayAmt);
                    var salecontrol = context.SaleControls.Where(SaleControlPredicate.InvoiceNumberIs(Convert.ToString(invoiceno))).SingleOrDefault();
                    if (salecontrol != null && salecontrol.Code > 0)
                    {
                        salecontrol.TotalPaymentAmount = sumtotalpaidmount;
                        salecontrol.LastUpdated = DateTime.Now;
                        salecontrol.ModifiedDateUTC = System.DateTime.UtcNow;
                        context.SubmitChanges();
                    }
                    #endregion
                    #region Log Save
                    // Unlike the edit path, this log entry carries the screen name and branch
                    // code, each replaced with an empty string when blank.
                    var logmodel = LogActivityExtension.LogEntryAction(LogAction.AddPaymentForInvoice,
                           !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                          string.Format("{0} ", LogActivityExtension.SalePayLogDetails(dbParsePayModel)), GlobalEnumerationSettings.GlobalReasonType.Add,
                           !string.IsNullOrWhiteSpace(username) ? username : "Api",
                           !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                           !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                    if (logmodel != null)
                    {
                        context.LogFiles.InsertOnSubmit(logmodel);
                        context.SubmitChanges();
                    }
                    if (paydevice != null)
                    {
                        var deviceinformation = LogActivityExtension.LogEntryAction(LogAction.DeviceInformation,
                                                           !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                           LogActivityExtension.PaymentDeviceInformationLog(paydevice),
                                                           GlobalEnumerationSettings.GlobalReasonType.Add,
                                                           !string.IsNullOrWhiteSpace(username) ? username : "Api",
                                                           !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                                           !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                        context.LogFiles.InsertOnSubmit(deviceinformation);
                        context.SubmitChanges();
                    }
                    // Complete marks the transaction to commit. The finally block then disposes
                    // the scope, and that commits every submit above.
                    txn.Complete();
                    #endregion
                }
                catch (Exception)
                {
                    // A failure anywhere in the try disposes the scope without Complete, so all
                    // inserts and updates are rolled back and no Payment is returned.
                    txn.Dispose();
                    return null;
                }
                finally
                {
                    if (txn != null)
                    {
                        txn.Dispose();
                    }
                }
            }

            // This runs after the scope has been disposed. A Payment is returned only when the
            // inserted entity has an Id above zero.
            if (ParamPayModal != null && ParamPayModal.Id > 0)
            {
                // The mapping matches the edit path except in two places: PaymentStatus is not
                // set, and blank CreditCardLastDigits becomes an empty string.
                var returnresult = new Payment
                {
                    Code = ParamPayModal.Id,
                    Invoice = ParamPayModal.Invoice.ToString(),
                    BranchLocation = ParamPayModal.SaleLocation,
                    PaidAmount = ParamPayModal.PayAmt,
                    PaymentType = ParamPayModal.PayType,
                    Months = ParamPayModal.Months,
                    PayExtracted = ParamPayModal.IsPayExtracted,
                    PaymentGatewayid = ParamPayModal.PaymentProviderId,
                    PaymentGatewayReference = ParamPayModal.PaymentGatewayTaxReferenace,
                    PaymentTypeid = 0,
                    LastUpdated = (ParamPayModal.LastUpdated.HasValue) ? (ParamPayModal.LastUpdated.Value) : (ParamPayModal.LastUpdated = null),
                    TenderAmount = ParamPayModal.Tender,
                    Tillid = (short)((ParamPayModal.TillId.HasValue) ? (ParamPayModal.TillId.Value) : (0)),
                    SequenceNumber = ParamPayModal.SeqNo,
                    ReconciledDate = ((ParamPayModal.ReconciledDate.HasValue) ? (ParamPayModal.ReconciledDate.Value) : (ParamPayModal.ReconciledDate = null)),
                    CreditPayment = ParamPayModal.CreditPayment,
                    DatePaid = ParamPayModal.DatePaid,
                    Fee = ParamPayModal.Fee,
                    DpsReferenceNumber = ParamPayModal.DPSTextReferenace,
                    ReconcileMasterCode = ParamPayModal.ReconcileMasterRecord,
                    ReferanceNote = ParamPayModal.Referenace,
                    AdjustedInvoice = ParamPayModal.SaleAdjInvoice,
                    CredictCardLastDigits = (!string.IsNullOrWhiteSpace(ParamPayModal.CreditCardLastDigits)) ? (ParamPayModal.CreditCardLastDigits) : (string.Empty),
                    PaymentReceiptText = (!string.IsNullOrWhiteSpace(ParamPayModal.PaymentReceiptText)) ? (ParamPayModal.PaymentReceiptText) : (string.Empty),
                    CreatedDate = (ParamPayModal.Createddate.HasValue) ? (ParamPayModal.Createddate.Value) : (DateTime.Now),
                };
                return returnresult;
            }
            return null;
        }
        /// <summary>
        /// Totals PayAmt for each branch and payment type for payments whose DatePaid falls in the
        /// inclusive range from startdate to enddate. If enddate is midnight, payments later that
        /// day are left out. Returns one PayBankingSummary per branch, with its items ordered by
        /// ascending total, or null when nothing matches.
        /// </summary>
        public List<PayBankingSummary> GetSalePaymentSummaryByBranchListAndPaiddate(DateTime startdate,
            DateTime enddate, List<string> branchnamelist)
        {
            var context = ClientContext;
            var getSaleListByDate = context.SalePays.Where(proposelist => (proposelist.DatePaid >= startdate && proposelist.DatePaid <= enddate));

            // Branch names are lower-cased on both sides so the branch filter ignores case. A null
            // list or a null entry in it throws.
            var branchlistholder = branchnamelist.ConvertAll((o) => o.ToLower()).ToList();

            var getsalepaylistlist = getSaleListByDate.Where(u => branchlistholder.Contains(u.SaleLocation.ToLower()));

            // The grouping and sums run in the query, and ToList brings back one row per branch
            // and payment type pair.
            var searchquesryresult = getsalepaylistlist.Select(slist => new { slist.SaleLocation, slist.PayType, slist.PayAmt })
                     .GroupBy(y => new { y.SaleLocation, y.PayType })
                     .Select(groupresul => new { groupresul.Key.SaleLocation, groupresul.Key.PayType, TotalPayAmount = groupresul.Sum(o => o.PayAmt) }).ToList();
            if (searchquesryresult != null && searchquesryresult.Count > 0)
            {
                var paybankingsummarylist = new List<PayBankingSummary>();
                // Distinct compares branch names exactly, but the filter below ignores case. Names
                // that differ only in case would therefore each get a summary holding the items of
                // all of them.
                var distinctlocation = searchquesryresult.Select(o => o.SaleLocation).Distinct().ToList();
                if (distinctlocation.Count > 0)
                {
                    foreach (var location in distinctlocation)
                    {
                        var currentLocation = location;
                        var temppaybackingsummary = new PayBankingSummary();
                        temppaybackingsummary.BranchName = currentLocation;
                        var queryresult = searchquesryresult
                            .Where(n => n.SaleLocation.ToLower() == currentLocation.ToLower())
                            .OrderBy(i => i.TotalPayAmount).ToList();
                        if (queryresult != null && queryresult.Count > 0)
                        {
                            // Formatting with "#.00" and parsing back rounds each total to two
                            // decimals. For example, 1234.567 becomes "1234.57" and then 1234.57,
                            // and zero becomes ".00", which parses as 0.
                            temppaybackingsummary.PayItems.AddRange(queryresult.Select((sl) =>
                                    new PayBankingSummaryItems { PayType = sl.PayType, TotalPayAmount = decimal.Parse(sl.TotalPayAmount.ToString("#.00")) }));
                        }
                        paybankingsummarylist.Add(temppaybackingsummary);
                    }
                }
                // Every distinct location adds one summary, so the list is never empty at this
                // point, and null is returned only when no payment rows matched.
                if (paybankingsummarylist != null && paybankingsummarylist.Count > 0)
                {
                    return paybankingsummarylist;
                }
                return null;
            }
            return null;
        }
    }
}
