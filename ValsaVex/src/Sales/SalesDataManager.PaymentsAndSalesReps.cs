/*
 * Reads, deletes and counts sales records through the shared ClientContext: sale payments, sale
 * headers (SaleControls) with their lines (SaleDetails), sales reps, sale statuses and
 * denomination rows. Only payment removal writes anything. It deletes the payment, adds an
 * activity log row and a delete-summary row, and commits all three in one TransactionScope. The
 * other methods are queries. They filter with the SalePayPredicate and SaleControlPredicate
 * expressions, and they count, project or copy rows into public models. The sales-rep counting
 * queries run inside the scope returned by DataManager.CreateNoLockTransaction.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using System.Linq;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.LogActivities;
using ValsaVex.Maintenance.Data;
using ValsaVex.Publicmodels;
using ValsaVex.Sales.Data;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.Helper;
using System.Transactions;

namespace ValsaVex.Sales
{
    public partial class SalesDataManager : DataManager
    {
        /// <summary>
        /// Returns true only when the payment delete, its log entry and its delete summary have all
        /// been submitted and the transaction scope has committed. Any exception in those steps
        /// gives false instead of being raised.
        /// </summary>
        public bool RemovePaymentByPaymentCode(int paymentcode)
        {
            // The lookup runs before any try block, so an exception thrown by GetSalePay reaches
            // the caller rather than becoming false.
            var paymentInfo = GetSalePay(paymentcode);
            var context = ClientContext;
            // This outer try also covers the end of the using block, where disposing a completed
            // scope commits the work; a failure at commit is caught here and gives false.
            try
            {
                //check transaction to commit
                using (var scope = new TransactionScope())
                {

                    // The three SubmitChanges calls below each run inside the ambient transaction.
                    // None of them is final until scope.Complete runs and the scope is disposed.
                    try
                    {
                        context.SalePays.DeleteOnSubmit(paymentInfo);

                        //Client Context saving change
                        context.SubmitChanges();

                        // Builds the log entry before anything is known about its insert. A blank
                        // username is recorded as "Api", and a blank superuserid as an empty
                        // string.
                        var logfile =
                            LogActivityExtension.LogEntryAction(
                                LogAction.RemovePaymentForInvoice, GlobalEnumerationSettings.ScreenType.Sales,
                                LogActivityExtension.SalePayLogDetails(paymentInfo),
                                GlobalEnumerationSettings.GlobalReasonType.Delete,
                                !string.IsNullOrWhiteSpace(username) ? username : "Api", "",
                                !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);

                        // LogEntryAction may return null, and then no log row is written. The
                        // delete still commits.
                        if (logfile != null)
                        {
                            context.LogFiles.InsertOnSubmit(logfile);
                            context.SubmitChanges();


                        }

                        //SUMMARY
                        DeleteLogEntryDataSummary logentrysummary = DeleteSummarySingleEntry(paymentInfo.Id, GlobalEnumerationSettings.DeleteTableLogAction.SalePay);
                        // The summary is keyed by the deleted payment's Id and the SalePay table
                        // action. Like the log row, it is skipped when null.
                        if (logentrysummary != null)
                        {
                            context.DeleteLogEntryDataSummary.InsertOnSubmit(logentrysummary);
                            context.SubmitChanges();
                        }


                        // Marks the scope complete, so the deletion and both extra rows commit
                        // together when the using block disposes the scope.
                        scope.Complete();
                    }
                    catch (Exception)
                    {
                        // Disposing the scope without Complete abandons the transaction, so a
                        // failure in a later step rolls back the deletion and any rows already
                        // submitted.
                        if (scope != null) scope.Dispose();
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Payments inside the date range with the given extract status, kept only when their
        /// Invoice matches a sale header in one of the branch names. The join is an inner join. A
        /// payment whose invoice matches several qualifying headers is returned once per header.
        /// </summary>
        public IList<SalePay> GetSalePaysByBranchNamesAndDateRangeAndExtractStatus(IEnumerable<string> branchNames, DateTime startDate, DateTime endDate, int status)
        {
            var context = ClientContext;
            var payment = context.SalePays
                .Where(SalePayPredicate.DateBetween(startDate, endDate))
                .Where(SalePayPredicate.ExtractStatusIs(status))
                .Join(context.SaleControls.Where(SaleControlPredicate.BranchNamesAre(branchNames)),
                      sp => sp.Invoice,
                      sc => sc.Invoice,
                      (sp, sc) => sp)
                .ToList();
            return payment;
        }

        /// <summary>
        /// Loads payments for many invoice numbers in batches of 2098 numbers per query and appends
        /// each batch's results in order. The sequence is enumerated again for Count and for each
        /// Skip, so it should give the same items every time.
        /// </summary>
        public IList<SalePay> GetSalePaysByInvoiceNumbers(IEnumerable<int> numbers)
        {
            var salepays = new List<SalePay>();
            var count = numbers.Count();

            // An empty sequence returns an empty list without querying.
            if (count <= 0) return salepays;
            var context = ClientContext;

            // Works out the number of passes. For 5000 numbers, division is 2 and totalCount is 3,
            // so the skips are 0, 2098 and 4196, and the last batch holds 804 numbers.
            var division = count / 2098;
            var totalCount = division + 1;

            for (var i = 0; i < totalCount; i++)
            {
                var skip = i * 2098;
                // When the count is an exact multiple of 2098, such as 4196, the final pass has
                // skip equal to count and takes an empty batch.
                if (skip > count)
                    break;

                var invoices = numbers.Skip(skip).Take(2098).ToList();

                // Results from the batches are not de-duplicated. An invoice number that appears
                // twice in the input, in different batches, brings its payments twice.
                var salePaysList =
                    context.SalePays.Where(SalePayPredicate.InvoiceNumbersAre(invoices)).ToList();
                salepays.AddRange(salePaysList);
            }
            return salepays;
        }

        internal bool isSalesControlBySaleLocation(string salesLocation)
        {
            // True when at least one sale header has this branch name.
            return ClientContext.SaleControls.Where(SaleControlPredicate.BranchNameIs(salesLocation)).Count() > 0;
        }

        /// <summary>
        /// Copies every sale header whose sale date lies in the range into a SalesheaderLine, and
        /// each of its SaleDetails into an InvoiceLineDetails. A range with no sales gives an empty
        /// list.
        /// </summary>
        public List<Publicmodels.PublicModelInformation.SalesheaderLine> GetSaleInformationDetails(DateTime startdate, DateTime enddate, string branchcode = "")
        {
            // The headers are materialised first. The detail lines are then read through each
            // header's SaleDetails property inside the loop.
            var objSalesControl = ClientContext.SaleControls.Where(SaleControlPredicate.SaleBetween(startdate, enddate)).ToList();

            bool workwith = objSalesControl != null && objSalesControl.Count() > 0;

            List<Publicmodels.PublicModelInformation.SalesheaderLine> objschedule = new List<Publicmodels.PublicModelInformation.SalesheaderLine>();

            foreach (var _sale in objSalesControl)
            {
                // InvoiceLineDetails starts empty and is filled by the inner loop before the
                // header is added to the result.
                var objsaleheader = new Publicmodels.PublicModelInformation.SalesheaderLine()
                                        {
                                            Code = _sale.Code,
                                            SaleLocation = _sale.SaleLocation,
                                            SalesRep = _sale.SalesRep,
                                            BranchCode = _sale.BranchCode,
                                            SaleDate = _sale.SaleDate,
                                            CreatedBy = _sale.CreatedBy,
                                            CustomerId = _sale.CustomerId,
                                            InternalRef = _sale.InternalRef,
                                            Invoice = _sale.Invoice,
                                            InvoiceLineDetails =
                                                new List<Publicmodels.PublicModelInformation.InvoiceLineDetails>(),
                                            InvStatus = _sale.InvStatus,
                                            IsSaleExtracted = _sale.IsSaleExtracted,
                                            LastUpdated = _sale.LastUpdated,
                                            NotesInv = _sale.NotesInv,
                                            OrderNo = _sale.OrderNo,
                                            PromoType = _sale.PromoType,
                                            SaleInd = _sale.SaleInd,
                                            TotalPaymentAmount = _sale.TotalPaymentAmount,
                                            TotalSalePrice = _sale.TotalSalePrice
                                        };

                foreach (var _saledetail in _sale.SaleDetails)
                {
                    // Each line is a field-by-field copy. MeasuredQty is the only value converted,
                    // with a missing quantity becoming 0.
                    objsaleheader.InvoiceLineDetails.Add(new Publicmodels.PublicModelInformation.InvoiceLineDetails()
                        {
                            AccBarcode = _saledetail.AccBarcode,
                            AccDesc = _saledetail.AccDesc,
                            AccountRef = _saledetail.AccountRef,
                            AccProdSuit = _saledetail.AccProdSuit,
                            AccSale = _saledetail.AccSale,
                            AccSerial = _saledetail.AccSerial,
                            ActiveDate = _saledetail.ActiveDate,
                            AddDedAmt1 = _saledetail.AddDedAmt1,
                            AddDedAmt2 = _saledetail.AddDedAmt2,
                            AddDedAmt3 = _saledetail.AddDedAmt3,
                            AddDedDate1 = _saledetail.AddDedDate1,
                            AddDedDate1Exp = _saledetail.AddDedDate1Exp,
                            AddDedDate2 = _saledetail.AddDedDate2,
                            AddDedDate2Exp = _saledetail.AddDedDate2Exp,
                            AddDedDate3 = _saledetail.AddDedDate3,
                            AddDedDate3Exp = _saledetail.AddDedDate3Exp,
                            AddDedDesc1 = _saledetail.AddDedDesc1,
                            AddDedDesc2 = _saledetail.AddDedDesc2,
                            AddDedDesc3 = _saledetail.AddDedDesc3,
                            AddDedDescAmt1 = _saledetail.AddDedDescAmt1,
                            AddDedDescAmt2 = _saledetail.AddDedDescAmt2,
                            AddDedDescAmt3 = _saledetail.AddDedDescAmt3,
                            AddDedInv1 = _saledetail.AddDedInv1,
                            AddDedInv2 = _saledetail.AddDedInv2,
                            AddDedInv3 = _saledetail.AddDedInv3,
                            AddDedRecAmt1 = _saledetail.AddDedRecAmt1,
                            AddDedRecAmt2 = _saledetail.AddDedRecAmt2,
                            AddDedRecAmt3 = _saledetail.AddDedRecAmt3,
                            AddDedRev1 = _saledetail.AddDedRev1,
                            AddDedRev2 = _saledetail.AddDedRev2,
                            AddDedRev3 = _saledetail.AddDedRev3,
                            AmtRec = _saledetail.AmtRec,
                            AuthNo = _saledetail.AuthNo,
                            BackOrderID = _saledetail.BackOrderID,
                            BackorderStatus = _saledetail.BackorderStatus,
                            BatchDt = _saledetail.BatchDt,
                            Bonus1 = _saledetail.Bonus1,
                            Bonus1ReceiveDate = _saledetail.Bonus1ReceiveDate,
                            Bonus2 = _saledetail.Bonus2,
                            Bonus2ReceiveDate = _saledetail.Bonus2ReceiveDate,
                            BonusRecAmt1 = _saledetail.BonusRecAmt1,
                            BonusRecAmt2 = _saledetail.BonusRecAmt2,
                            BranchCode = _saledetail.BranchCode,
                            Carrier = _saledetail.Carrier,
                            CntrtTo = _saledetail.CntrtTo,
                            Code = _saledetail.Code,
                            Color = _saledetail.Color,
                            CommDate = _saledetail.CommDate,
                            Commission = _saledetail.Commission,
                            CommRecAmt = _saledetail.CommRecAmt,
                            ConnectRef = _saledetail.ConnectRef,
                            ContractDt = _saledetail.ContractDt,
                            ContractEnds = _saledetail.ContractEnds,
                            ContractNo = _saledetail.ContractNo,
                            ContractPeriod = _saledetail.ContractPeriod,
                            ContractRecDt = _saledetail.ContractRecDt,
                            ContractSentDt = _saledetail.ContractSentDt,
                            ContractVia = _saledetail.ContractVia,
                            CreatedBy = _saledetail.CreatedBy,
                            CreditInvoice = _saledetail.CreditInvoice,
                            CrNoteNo = _saledetail.CrNoteNo,
                            DeliveryTypeId = _saledetail.DeliveryTypeId,
                            Discount = _saledetail.Discount,
                            DiscountApprovedBy = _saledetail.DiscountApprovedBy,
                            DiscountCode = _saledetail.DiscountCode,
                            DiscountReason = _saledetail.DiscountReason,
                            EpayCustomerReceiptLines = _saledetail.EpayCustomerReceiptLines,
                            EpayMerchantReceiptLines = _saledetail.EpayMerchantReceiptLines,
                            EpayMerchantRef = _saledetail.EpayMerchantRef,
                            EpayStatus = _saledetail.EpayStatus,
                            EpayStaus = _saledetail.EpayStaus,
                            EpayTransId = _saledetail.EpayTransId,
                            EpayVoucherSerial = _saledetail.EpayVoucherSerial,
                            ExportCustomerPipelinesID = _saledetail.ExportCustomerPipelinesID,
                            FilRef = _saledetail.FilRef,
                            Gst = _saledetail.Gst,
                            GstFreeAmt = _saledetail.GstFreeAmt,
                            GstLodge = _saledetail.GstLodge,
                            Imei = _saledetail.Imei,
                            Invoice = _saledetail.Invoice,
                            IsCarrierExtracted = _saledetail.IsCarrierExtracted,
                            IsPurchExtracted = _saledetail.IsPurchExtracted,
                            ListedPrice = _saledetail.ListedPrice,
                            Mob = _saledetail.Mob,
                            NoCommision = _saledetail.NoCommision,
                            Notes = _saledetail.Notes,
                            NotStockInd = _saledetail.NotStockInd,
                            OffLineInvoice = _saledetail.OffLineInvoice,
                            OrderRef = _saledetail.OrderRef,
                            OrigBranchCode = _saledetail.OrigBranchCode,
                            PaidDate = _saledetail.PaidDate,
                            Pan = _saledetail.Pan,
                            PhInvNotes = _saledetail.PhInvNotes,
                            PhoneType = _saledetail.PhoneType,
                            PhRecDt = _saledetail.PhRecDt,
                            PhSentDt = _saledetail.PhSentDt,
                            PickupDate = _saledetail.PickupDate,
                            PlanCat = _saledetail.PlanCat,
                            PlanTemplateCode = _saledetail.PlanTemplateCode,
                            PlanType = _saledetail.PlanType,
                            PrevContractEnds = _saledetail.PrevContractEnds,
                            ProdRfndStkId = _saledetail.ProdRfndStkId,
                            PurchDate = _saledetail.PurchDate,
                            PurchPrice = _saledetail.PurchPrice,
                            RANumber = _saledetail.RANumber,
                            Rebate = _saledetail.Rebate,
                            RebateDate = _saledetail.RebateDate,
                            RebateRecAmt = _saledetail.RebateRecAmt,
                            RecDate = _saledetail.RecDate,
                            RecMasterCode = _saledetail.RecMasterCode,
                            RepCommAmt = _saledetail.RepCommAmt,
                            RepPayAmt = _saledetail.RepPayAmt,
                            RevCarTaxAmnt = _saledetail.RevCarTaxAmnt,
                            RfndCode = _saledetail.RfndCode,
                            RfndInvoice = _saledetail.RfndInvoice,
                            SalePrice = _saledetail.SalePrice,
                            SalesTax = _saledetail.SalesTax,
                            ServiceDisconnect = _saledetail.ServiceDisconnect,
                            Sim = _saledetail.Sim,
                            StatusId = _saledetail.StatusId,
                            SupCreditSdCode = _saledetail.SupCreditSdCode,
                            SupCreditStockId = _saledetail.SupCreditStockId,
                            SuppInv = _saledetail.SuppInv,
                            Supplier = _saledetail.Supplier,
                            SuppPackListNo = _saledetail.SuppPackListNo,
                            SuppProdCode = _saledetail.SuppProdCode,
                            TargetCat = _saledetail.TargetCat,
                            ToRepDate = _saledetail.ToRepDate,
                            TrfConsNo = _saledetail.TrfConsNo,
                            TrfFromBranch = _saledetail.TrfFromBranch,

                            MeasuredQty = _saledetail.MeasuredQty ?? 0

                        });
                }
                objschedule.Add(objsaleheader);
            }
            return objschedule;
        }

        public bool CheckIfCustomerHasSalesHistoryByCustomerCode(int customernumber)
        {
            // True when at least one sale header matches the customer number predicate.
            return (ClientContext.SaleControls.Where(SaleControlPredicate.isCustomerNumberExists(customernumber)).Count() > 0) ? true : false;
        }
        /// <summary>
        /// Doesn't check sale.isActive
        /// </summary>

        public bool ContainsRefund(int invoiceNo)
        {
            // Counts the invoice's lines that carry a positive RfndCode or a positive
            // ProdRfndStkId. A null or zero in both fields does not mark a line as a refund.
            var result = ClientContext.SaleDetails.Where(s => s.Invoice == invoiceNo && ((s.RfndCode.HasValue && s.RfndCode.Value > 0) || (s.ProdRfndStkId.HasValue && s.ProdRfndStkId.Value > 0))).Count();
            if (result <= 0) return false;
            return true;
        }

        /// <summary>
        /// Follows a refund line back to the invoice it refunds and returns 0 when there is no such
        /// link.
        /// </summary>
        public int FindRefundInvoiceNo(int invoiceNo, string productCode)
        {
            // A zero invoice number or an empty product code is rejected with
            // ArgumentNullException before any query runs.
            if (invoiceNo == 0) throw new ArgumentNullException("invoiceNo");
            if (string.IsNullOrEmpty(productCode)) throw new ArgumentNullException("productCode");

            var db = ClientContext;
            // Looks for the negative-priced line for this barcode on the invoice that has an
            // RfndCode. SingleOrDefault throws if more than one line qualifies, and gives 0 when
            // none does.
            var code = db.SaleDetails
                .Where(d => d.Invoice == invoiceNo && d.AccBarcode == productCode && d.SalePrice < 0 && d.RfndCode != null)
                .Select(d => d.RfndCode.Value)
                .SingleOrDefault();
            if (code != 0)
                return db.SaleDetails.Where(d => d.Code == code).Select(d => d.Invoice).SingleOrDefault();

            return 0;
        }

        public List<RefMbReconcile> GetAllDenominations()
        {
            // Returns every denomination row, unfiltered.
            return ClientContext.RefMbReconciles.Select(d => d).ToList();
        }

        public List<string> GetDistinctSalesRepNames()
        {
            // Names of reps not marked discontinued, with duplicates removed.
            return ClientContext.SalesRepLists.OrderBy(s => s.Name).Where(s => s.Discontinued == false).Select(s => s.Name).Distinct().ToList();
        }

        /// <summary>
        /// True when the name matches an active rep in the rep list, or failing that, a SalesRep
        /// value recorded on any sale header. Both lookups run inside the scope from
        /// CreateNoLockTransaction, which is disposed when the block ends.
        /// </summary>
        public bool GetSalesrepresentativeByName(string salesrepresentativename)
        {
            var context = ClientContext;


            using (DataManager.CreateNoLockTransaction())
            {

                // SALESREP LIST
                var salesreps = context.SalesRepLists.Where(srlist => srlist.Discontinued == false && srlist.Name.Trim() == salesrepresentativename).Select(srlist => srlist.Name.Trim()).Distinct().ToList();

                bool isMatchFound = salesreps != null && salesreps.Count > 0;

                //if matching to sales rep list
                if (isMatchFound) return true;

                if (!isMatchFound)
                {
                    // SALES CONTROL
                    var salesdata = context.SaleControls.Where(scrlist => SqlMethods.Like(scrlist.SalesRep, salesrepresentativename))
                        .Select(scrlist => scrlist.SalesRep.Trim())
                        .Distinct()
                        .SingleOrDefault();

                    // if matching to sale control
                    if ((salesdata != null && salesdata.Count() > 0)) return true;
                    // if not matching to any of the sales rep list provided
                    else return false;
                }
            }



            return false;
        }

        /// <summary>
        /// Counts sales headers for one rep at one branch that pass NoOutstanding. The window
        /// starts at the first day of saledate's month.
        /// </summary>
        public int GetSalesBySalesRepresentativeAndBranchAndGivenDate(string representativename, string branchname, DateTime saledate)
        {
            var context = ClientContext;
            // Despite the names, todate is the lower bound, midnight on the first day of the
            // month. fromdate is the upper bound that AddMidnightForDate derives from saledate.
            var todate = DateTimeDayOfMonthHelper.FirstDayOfMonthWithTimeZero(saledate);
            var fromdate = DateTimeDayOfMonthHelper.AddMidnightForDate(saledate);
            var fromdatezero = DateTimeDayOfMonthHelper.AddTimeStartOfDate(saledate);

            int totalsaleresult = 0;
            using (DataManager.CreateNoLockTransaction())
            {
                // All four filters combine as AND in SQL, and Count runs on the server.
                totalsaleresult = context.SaleControls.Where(SaleControlPredicate.BranchNameIs(branchname))
                   .Where(SaleControlPredicate.SalesRepNameIs(representativename))
                   .Where(SaleControlPredicate.SaleBetween(todate, fromdate))
                   .Where(SaleControlPredicate.NoOutstanding())
                   .Count();
            }
            return totalsaleresult;
        }

        /// <summary>
        /// Counts one rep's sales at one branch that pass NoOutstanding, over the day of
        /// requesteddate rather than today's date.
        /// </summary>
        public int GetSaleCountForSalesRepresentativeForCurrentDate(string representativename, string branchname, DateTime requesteddate)
        {
            var context = ClientContext;
            // The window runs from AddTimeStartOfDate to AddMidnightForDate, both taken from
            // requesteddate.
            var datenow = DateTimeDayOfMonthHelper.AddTimeStartOfDate(requesteddate);
            var endingdate = DateTimeDayOfMonthHelper.AddMidnightForDate(requesteddate);
            int totalsalecount = 0;
            using (DataManager.CreateNoLockTransaction())
            {

                totalsalecount = context.SaleControls.Where(SaleControlPredicate.SalesRepNameIs(representativename))
                 .Where(SaleControlPredicate.SaleBetween(datenow, endingdate))
                 .Where(SaleControlPredicate.BranchNameIs(branchname))
                 .Where(SaleControlPredicate.NoOutstanding())
                 .Count();
            }
            return totalsalecount;
        }

        public List<SaleStatus> GetActiveSaleStatus()
        {
            // Statuses whose Deleted flag is not 1, ordered by description.
            return ClientContext.SaleStatus.OrderBy(s => s.StatusDescrip).Where(s => s.Deleted != 1).ToList();
        }

        public string GetEpayTransactionId(int id)
        {
            // Null when no line has this Code. SingleOrDefault throws if several lines share it.
            return ClientContext.SaleDetails.Where(d => d.Code == id).Select(d => d.EpayTransId).SingleOrDefault();
        }

        public string[] GetEpayTransactionIds(int invoiceNo, string productCode)
        {
            // One entry per matching line of the invoice, in query order. Lines with no
            // transaction id contribute null entries.
            return
            ClientContext.SaleDetails.Where(d => d.Invoice == invoiceNo && d.AccBarcode == productCode).Select(d => d.EpayTransId).ToArray();
        }

        /// <summary>
        /// SingleOrDefault throws if several lines share the Code.
        /// </summary>
        public int GetPurchaseInvoiceDetailId(int id)
        {
            // Returns the line's RfndCode, or 0 when the line has none or no line has this code.
            return ClientContext.SaleDetails.Where(d => d.Code == id).Select(d => d.RfndCode ?? 0).SingleOrDefault();
        }

    }
}
