/*
 * Marks one day's unreconciled sales for a branch and till with a reconciliation master code. It
 * also reads daily reconciliation header rows into public header models and assembles a full
 * reconciliation view for a master code. MarkDailyReconciliationSales writes the master code onto
 * sale headers, sale detail lines and sale payments within one TransactionScope.
 * DailyReconciliationLoadByMasterCode later finds those sales again by filtering SaleControls on
 * RecMasterCode, so sale totals and outstanding amounts for a master code cover only sales that
 * were marked first. Loading is not read-only: it inserts pay detail rows for summary entries that
 * have no stored code yet. Every query and write goes through the ClientContext data context.
 */
using System;
using System.Web;
using System.Web.SessionState;

using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System.Linq.Expressions;
using LinqKit;

using System.Transactions;

using ValsaVex.Db;
using ValsaVex.Sales;
using ValsaVex.Sales.Data;
using QRCoder;

using DailyReconciliation = ValsaVex.Publicmodels.PublicModelInformation.DailyReconciliation;
using DailyReconciliationHeader = ValsaVex.Publicmodels.PublicModelInformation.DailyReconciliationHeader;
using PublicReconciliationDetails = ValsaVex.Publicmodels.PublicModelInformation.DailyReconciliationDetails;
using PublicReconciliationPayDetails = ValsaVex.Publicmodels.PublicModelInformation.DailyReconciliationPayDetails;
using DailyReconciliationDetails = ValsaVex.Sales.Data.DailyReconciliationDetails;
using DailyReconciliationPayDetails = ValsaVex.Sales.Data.DailyReconciliationPayDetails;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        /// <summary>
        /// Stamps recmastercode onto every sale at the branch and till on the reconciliation date
        /// that is not yet marked, and onto those sales' detail lines and payments that are not yet
        /// marked. Only rows whose master code is still 0 are touched, so calling again with the
        /// same arguments finds nothing new. Sales already owned by another reconciliation are left
        /// as they are.
        /// </summary>
        public void MarkDailyReconciliationSales(string branchname ,int tillcode,int recmastercode, DateTime reconciliationdate)
        {
            int recMaster = recmastercode;
            string branchName = branchname;
            int tillid = tillcode;
            CpContext context = ClientContext;
            // Only the calendar day of reconciliationdate is used. A value at 14:35 gives a window
            // from 00:00:00 to 23:59:00 of that same day, and both bounds are inclusive in the
            // query below. sdate is also written as the payments' ReconciledDate.
            DateTime sdate = new DateTime(reconciliationdate.Date.Year, reconciliationdate.Date.Month, reconciliationdate.Date.Day, 0, 0, 0);
            DateTime edate = new DateTime(reconciliationdate.Date.Year, reconciliationdate.Date.Month, reconciliationdate.Date.Day, 23, 59, 0);
            // Every SubmitChanges below joins this ambient transaction. The header, detail and
            // payment updates are therefore committed together, or not at all if Complete is never
            // reached.
            using (TransactionScope transactionScope = new TransactionScope())
            {
                try
                {
                   

                    // The query runs at once through ToList, so the loop below updates tracked
                    // entities. Only headers whose RecMasterCode is 0 are selected, which keeps
                    // one sale from moving between reconciliations.
                    List<SaleControl> saleControlList =
                          (from saleheaders in context.SaleControls
                           where saleheaders.SaleLocation == branchName
                                                     && saleheaders.Tillid == tillid
                                                     && saleheaders.SaleDate >= sdate
                                                     && saleheaders.SaleDate <= edate
                                                     && saleheaders.RecMasterCode == 0
                           select saleheaders
                          ).ToList<SaleControl>();

                    // When no unmarked sales are found, nothing is written, and the scope still
                    // completes with an empty transaction.
                    if (saleControlList.Count > 0 && saleControlList != null)
                    {
                        //Save the Master records
                        foreach (SaleControl sc in saleControlList)
                        {
                            // Changes are submitted once per row. Each update reaches the database
                            // immediately, but it stays uncommitted until the scope completes.
                            sc.RecMasterCode = recMaster;
                            sc.LastUpdated = DateTime.Now;
                            context.SubmitChanges();
                        }

                        //get list of invoices to pull for sale details

                        List<int> listofInvoices = saleControlList.Select(i => i.Invoice).ToList<int>();


                        // The invoice list has one entry per header found, so it is not empty
                        // here. The detail and payment queries use it as an IN filter on Invoice.
                        if (listofInvoices.Count > 0)
                        {
                            //Save the Detail records
                            //only those detail records that have recmasterrecords =0
                            List<SaleDetails> saleDetailsList = (from o in context.SaleDetails
                                                                 where listofInvoices.Contains(o.Invoice) && o.RecMasterCode == 0
                                                                 select o).ToList<SaleDetails>();

                            // A header's detail lines that were already marked (RecMasterCode not
                            // 0) are skipped, even if the header itself was unmarked.
                            if (saleDetailsList != null && saleDetailsList.Count > 0)
                            {
                                foreach (SaleDetails sd in saleDetailsList)
                                {
                                    sd.RecMasterCode = recMaster;
                                    sd.LastUpdated = DateTime.Now;
                                    context.SubmitChanges();
                                }
                            }
                        }

                        // Payments record the master code in ReconcileMasterRecord rather than
                        // RecMasterCode, and they are filtered on that column being 0.
                        if (listofInvoices.Count > 0)
                        {
                            //Save the Paydetail records
                            List<SalePay> salePayList = (from m in context.SalePays
                                                         where listofInvoices.Contains(m.Invoice) && m.ReconcileMasterRecord == 0
                                                         select m).ToList<SalePay>();

                            if (salePayList != null && salePayList.Count > 0)
                            {
                                foreach (SalePay sp in salePayList)
                                {
                                    sp.LastUpdated = DateTime.Now;
                                    // Every payment marked here receives midnight of the
                                    // reconciliation day, not the time of the call.
                                    sp.ReconciledDate = sdate;
                                    sp.ReconcileMasterRecord = recMaster;
                                    context.SubmitChanges();

                                }

                            }
                        }
                    }

                    // Completing the scope commits every update above in one step. Without this
                    // call, leaving the using block rolls all of them back.
                    transactionScope.Complete();
                }
                catch
                {
                    // Disposing without Complete rolls back every update made in the scope. The
                    // bare throw rethrows the original exception to the caller with its stack
                    // trace intact.
                    transactionScope.Dispose();
                    throw;
                }
            }
        }

        /// <summary>
        /// Filters the header table with three predicates from DailyReconciliationControlPredicate,
        /// on date, branch and till. It returns null when nothing matches, so callers must check
        /// for null rather than for an empty list.
        /// </summary>
        public List<DailyReconciliationHeader> DailyReconciliationSearchByBranchNameDateTill(DateTime reconciledate, string branchname, short till)
        {
            var reconciliationheaders = ClientContext
                                        .DailyReconciliationControl
                                        .Where(DailyReconciliationControlPredicate.isReconciliationDateExists(reconciledate))
                                        .Where(DailyReconciliationControlPredicate.isBranchNameExists(branchname))
                                        .Where(DailyReconciliationControlPredicate.isTillNumberExists(till)).ToList<DailyReconciliationControl>();
            // ToList never yields null, so in practice only the count decides whether null is
            // returned.
            if (reconciliationheaders != null && reconciliationheaders.Count > 0)
            {
               // Matching rows are mapped to public headers by parseDBToPublicList.
               return parseDBToPublicList(reconciliationheaders);
            }
            return null;
        }

        /// <summary>
        /// Copies each stored header row into a public header model. A missing ReconciliationDate
        /// becomes DateTime.Now at mapping time, and a missing Shift becomes 0. EndNotes and the
        /// completion timestamp are not copied here; only DailyReconciliationLoadByMasterCode fills
        /// them.
        /// </summary>
        public List<DailyReconciliationHeader> parseDBToPublicList(List<DailyReconciliationControl> reconciliationheader)
        {
            List<DailyReconciliationHeader> dailyReconciliationHeaderList = new List<DailyReconciliationHeader>();
            foreach (DailyReconciliationControl drh in reconciliationheader)
            {
                dailyReconciliationHeaderList.Add(
                                                    new DailyReconciliationHeader()
                                                    {
                                                        Code = drh.Code,
                                                        BranchName = drh.BranchName,
                                                        Till = (short)drh.TillNumber,
                                                        BagTag = drh.Bag,
                                                        Banked = drh.Banked,
                                                        Employees = drh.EmployeeName,
                                                        EPay = drh.EPay,
                                                        HowNote = drh.HowNote,
                                                        Notes = drh.Note,
                                                        CreatedBy = drh.CreatedBy,
                                                        ReconciliationDate = drh.ReconciliationDate == null ? DateTime.Now : (DateTime)drh.ReconciliationDate,
                                                        ShiftNumber = drh.Shift == null ? (short)0 : (short)drh.Shift,
                                                        ShiftStatus = drh.ShiftStatus,
                                                        ShiftTimes = drh.ShiftTimes,
                                                        Signed = drh.Signature,
                                                        Slip = drh.Slip,
                                                        DailyreconciliationCompleted = drh.DailyreconciliationCompleted

                                                    }
                                                 );




            }
            // An empty input list gives null, not an empty list, which matches the search method
            // above.
            if (dailyReconciliationHeaderList != null && dailyReconciliationHeaderList.Count > 0)
                return dailyReconciliationHeaderList;
            return null;
        }

        /// <summary>
        /// Returns the latest header for the branch and till, meaning the one with the highest
        /// Code. Because of Take(1), the list holds at most one element. The date is not part of
        /// the filter.
        /// </summary>
        public IList<DailyReconciliationHeader> DailiyreconciliationByBranchAndTillNumber(string branchName, int tillnumber)
        {
            var reconciliationheadertable = ClientContext.DailyReconciliationControl
                                                        .Where(DailyReconciliationControlPredicate.isBranchNameExists(branchName))
                                                        .Where(DailyReconciliationControlPredicate.isTillNumberExists(tillnumber))
                                                        .OrderByDescending(i => i.Code)
                                                        .Take(1);

            // The query object is always non-null, so this flag is true. When no row matches, the
            // method returns an empty list rather than null.
            bool reconciliationheaderstatus = reconciliationheadertable != null;

            List<DailyReconciliationHeader> dailyReconciliationHeaders = new List<DailyReconciliationHeader>();

            if (reconciliationheaderstatus)
            {
                // The deferred query runs against the database at this loop.
                foreach (DailyReconciliationControl h in reconciliationheadertable)
                {
                    dailyReconciliationHeaders.Add(
                                                        new DailyReconciliationHeader() { 
                                                                                         Code = h.Code,
                                                                                         ReconciliationDate = h.ReconciliationDate == null ? DateTime.Now : (DateTime)h.ReconciliationDate,
                                                                                         BranchName = h.BranchName,
                                                                                         DailyreconciliationCompleted = h.DailyreconciliationCompleted,
                                                                                         Till = (short)(h.TillNumber), 
                                                                                         BagTag = h.Bag, 
                                                                                         Banked = h.Banked, 
                                                                                         Slip = h.Slip,
                                                                                         CreatedBy = h.CreatedBy,
                                                                                         Employees = h.EmployeeName,
                                                                                         EPay = h.EPay,
                                                                                         HowNote = h.HowNote,
                                                                                         Notes = h.Note,
                                                                                         ShiftNumber = h.Shift == null ? (short)0 : (short)h.Shift,
                                                                                         ShiftStatus = h.ShiftStatus,
                                                                                         ShiftTimes = h.ShiftTimes,
                                                                                         Signed = h.Signature,
                                                                                       }
                                                    );
                } 
                
                return dailyReconciliationHeaders;
            }

            return null;
            
        }

        /// <summary>
        /// Lists all headers for the branch and till on the requested day. It returns an empty
        /// list, never null, when nothing matches. This differs from
        /// DailyReconciliationSearchByBranchNameDateTill, which returns null in that case.
        /// </summary>
        public List<DailyReconciliationHeader> DailyreconciliationListByDateBranchTill(DateTime recrequesteddate, string branchname, int till)
        {
            var client = ClientContext;
            // The time of day is cut off, so 14:35 on a day becomes 00:00:00 of that day before
            // the date predicate is applied.
            DateTime rdate = new DateTime(recrequesteddate.Year, recrequesteddate.Month, recrequesteddate.Day, 0, 0, 0);
            // Surrounding spaces in the branch name are trimmed before matching. A null branchname
            // throws NullReferenceException here.
            string bname = branchname.Trim();
            int till_ = till;

            List<DailyReconciliationHeader> dhl = new List<DailyReconciliationHeader>();

            var dStatus = client.DailyReconciliationControl
                                .Where(DailyReconciliationControlPredicate.isReconciliationDateExists(rdate))
                                .Where(DailyReconciliationControlPredicate.isTillNumberExists(till_))
                                .Where(DailyReconciliationControlPredicate.isBranchNameExists(bname)).ToList<DailyReconciliationControl>();

            if (dStatus != null && dStatus.Count > 0)
            {
                foreach (DailyReconciliationControl drc in dStatus)
                {
                    dhl.Add(new DailyReconciliationHeader()
                    {
                        Code = drc.Code,
                        ReconciliationDate = drc.ReconciliationDate == null ? DateTime.Now : (DateTime)drc.ReconciliationDate,
                        BranchName = drc.BranchName,
                        DailyreconciliationCompleted = drc.DailyreconciliationCompleted,
                        Till = (short)(drc.TillNumber),
                        BagTag = drc.Bag,
                        Banked = drc.Banked,
                        Slip = drc.Slip,
                        CreatedBy = drc.CreatedBy,
                        Employees = drc.EmployeeName,
                        EPay = drc.EPay,
                        HowNote = drc.HowNote,
                        Notes = drc.Note,
                        ShiftNumber = drc.Shift == null ? (short)0 : (short)drc.Shift,
                        ShiftStatus = drc.ShiftStatus,
                        ShiftTimes = drc.ShiftTimes,
                        Signed = drc.Signature,
                    });
                }
                return dhl;
            }
            return dhl;
        }

        /// <summary>
        /// Builds the complete reconciliation for a master code from the header, the cash
        /// denomination detail lines, the payment summary, the total sale price and the outstanding
        /// totals. It returns null when no header exists for the code. Pay summary entries without
        /// a stored code are inserted as new pay detail rows during the load.
        /// </summary>
        public DailyReconciliation DailyReconciliationLoadByMasterCode(int masterCode)
        {

            // A null result means no header row exists for masterCode, and the method then returns
            // null.
            DailyReconciliationControl recControl = GetDailyreconciliationByMasterCode(masterCode);
            if (recControl != null)
            {
                DailyReconciliation daily = new DailyReconciliation();
                daily.ReconciliationHeader = new DailyReconciliationHeader();
                daily.ReconciliationHeader.Code = recControl.Code;
                // A missing stored date is shown as the current time, not as an empty value.
                daily.ReconciliationHeader.ReconciliationDate = recControl.ReconciliationDate == null ? DateTime.Now : (DateTime)recControl.ReconciliationDate;
                daily.ReconciliationHeader.Notes = recControl.Note;
                daily.ReconciliationHeader.ShiftNumber = recControl.Shift == null ? (short)0 : (short)recControl.Shift;
                daily.ReconciliationHeader.ShiftStatus = recControl.ShiftStatus;
                daily.ReconciliationHeader.ShiftTimes = recControl.ShiftTimes;
                daily.ReconciliationHeader.Signed = recControl.Signature;
                daily.ReconciliationHeader.Slip = recControl.Slip;
                daily.ReconciliationHeader.BranchName = recControl.BranchName;
                // A missing till number becomes 0. That 0 is then used below to filter the pay
                // summary and the total sale price.
                daily.ReconciliationHeader.Till = recControl.TillNumber == null ? (short)0 : (short)recControl.TillNumber;
                daily.ReconciliationHeader.Employees = recControl.EmployeeName;
                daily.ReconciliationHeader.DailyreconciliationCompleted = recControl.DailyreconciliationCompleted;
                daily.ReconciliationHeader.CreatedBy = recControl.CreatedBy;
                daily.ReconciliationHeader.EndNotes = recControl.EndNotes;
                // The end timestamp stays null when none is stored. Otherwise its value is carried
                // over as a nullable DateTime.
                daily.ReconciliationHeader.DailyreconciliationCompletedTimestamp = recControl.EndTimestamp.HasValue ? 
                                                                                            (DateTime?)recControl.EndTimestamp.Value
                                                                                            :
                                                                                            null;
                                                                                
                // Each stored cash detail line is copied into the public details list. A null
                // result simply leaves that list as the new DailyReconciliation created it.
                IList<DailyReconciliationDetails> dailyreconciliationlist = GetDailyreconciliationDetailsByMasterCode(masterCode);
                if (dailyreconciliationlist != null)
                {
                    foreach (DailyReconciliationDetails drd in dailyreconciliationlist)
                    {
                        daily.ReconciliationDetails.Add(new PublicReconciliationDetails()
                                                        {
                                                            Code = drd.Code,
                                                            CashBalance = drd.CashBalance,
                                                            CashBank = drd.CashBank,
                                                            CashClose = drd.CashClose,
                                                            CashOpen = drd.CashOpen,
                                                            CashPrevious = drd.PreviousCash,
                                                            Denomination = drd.Denomination,
                                                            MasterCode = drd.MasterCode
                                                        });
                    }

                    
                }

                // The summary is looked up by the header's code, branch and till. An entry with
                // ReconConcilePayDetailCode 0 has no stored pay detail row yet.
                IList<PublicReconciliationPayDetails> payDetails = GetDailyreconciliationPaySummary(daily.ReconciliationHeader.Code, daily.ReconciliationHeader.BranchName, daily.ReconciliationHeader.Till);
                if (payDetails != null && payDetails.Count> 0)
                {
                    foreach (PublicReconciliationPayDetails pd in payDetails)
                    {
                        // An unstored entry is inserted first, and it enters the result carrying
                        // its newly generated code. For example, a summary entry with code 0 that
                        // is saved as row 57 is returned with ReconConcilePayDetailCode 57.
                        if (pd.ReconConcilePayDetailCode == 0)
                        {
                            DailyReconciliationPayDetails drp = new DailyReconciliationPayDetails();
                            drp.Code = 0;
                            drp.MasterCode = daily.ReconciliationHeader.Code;
                            // The public amount is converted to double for the stored row, so its
                            // decimal precision is not kept in PaymentAmount.
                            drp.PaymentAmount = (double)pd.PayAmount;
                            drp.PaymentType = pd.PayType;
                            drp.ReconcileDate = pd.ReconcileDate;

                            // This insert runs on its own and is not wrapped in a
                            // TransactionScope. Rows inserted earlier in the loop stay stored even
                            // if a later insert throws.
                            DailyReconciliationPayDetails dreturn = AddDailyReconciliationPayDetails(drp);

                            // When the insert gives no usable code, the entry is left out of
                            // ReconciliationPayDetails entirely.
                            if (dreturn != null && dreturn.Code > 0)
                            {
                                daily.ReconciliationPayDetails.Add(new PublicReconciliationPayDetails()
                                                                    {
                                                                        ReconConcilePayDetailCode = dreturn.Code,
                                                                        ReconcileDate = pd.ReconcileDate,
                                                                        PayType = pd.PayType,
                                                                        PayAmount = pd.PayAmount,
                                                                        ManualPayAmount = pd.ManualPayAmount,
                                                                        IsCash = pd.IsCash
                                                                    });
                            }
                        }
                        else
                        {
                            // Entries that already have a stored code are copied into the result
                            // unchanged.
                            daily.ReconciliationPayDetails.Add(new PublicReconciliationPayDetails()
                                                                    {
                                                                        ReconConcilePayDetailCode = pd.ReconConcilePayDetailCode,
                                                                        ReconcileDate = pd.ReconcileDate,
                                                                        PayType = pd.PayType,
                                                                        PayAmount = pd.PayAmount,
                                                                        ManualPayAmount = pd.ManualPayAmount,
                                                                        IsCash = pd.IsCash
                                                                    });
                        }
                    }
                }

                
                // Sums only sales with InvStatus 2 that were stamped with this master code at the
                // header's branch and till.
                daily.OtherPayments.TotalSalePrice 
                                    = GetDailyreconciliationTotalSalePrice(daily.ReconciliationHeader.Code
                                                                            ,daily.ReconciliationHeader.BranchName
                                                                            ,daily.ReconciliationHeader.Till);

                // Unlike the total sale price, the outstanding totals are filtered by branch and
                // master code only, so sales from every till carrying this code are included.
                DailyReconciliation outstandingp = GetDailyreconciliationOutstandingAmount(daily.ReconciliationHeader.Code,
                                                                                            daily.ReconciliationHeader.BranchName);

                // Only the two totals are taken over from the helper's result; the rest of the
                // object it returns is ignored.
                if (outstandingp != null)
                {
                    daily.TotalOutStanding.TotalPayAmount = outstandingp.TotalOutStanding.TotalPayAmount;
                    daily.TotalOutStanding.TotalSalePrice = outstandingp.TotalOutStanding.TotalSalePrice;
                }
                return daily;
            }

            return null;

        }

        /// <summary>
        /// Inserts one pay detail row and submits it immediately. It returns the same entity after
        /// the insert when its Code is above zero after SubmitChanges, and null otherwise.
        /// </summary>
        private DailyReconciliationPayDetails AddDailyReconciliationPayDetails(DailyReconciliationPayDetails dailypayobject)
        {
            CpContext context = ClientContext;

            DailyReconciliationPayDetails pd = dailypayobject;
            context.DailyReconciliationPayDetails.InsertOnSubmit(pd);
            context.SubmitChanges();

            if (pd.Code > 0)
            {
                return pd;
            }

            return null;
        }

        /// <summary>
        /// Sum of the sale prices of the reconciliation's sales (InvStatus 2) at the branch and
        /// till; 0 when there are none.
        /// </summary>
        private decimal GetDailyreconciliationTotalSalePrice(int mastercode, string branchname, short till)
        {
            // The cast to decimal? lets the sum over no rows come back as null, which is then
            // turned into 0. For example, two matching sales of 40.00 and 12.50 give 52.50, and no
            // matching sales give 0.00.
            return ClientContext.SaleControls
                                .Where(salecontrol => salecontrol.InvStatus == 2 && salecontrol.SaleLocation == branchname && salecontrol.Tillid == till && salecontrol.RecMasterCode == mastercode)
                                .Sum(salecontrol => (decimal?)salecontrol.TotalSalePrice) ?? 0.00M;
        }

        /// <summary>
        /// Totals the sale price and payment amount of every sale with InvStatus 2 at the branch
        /// that carries this master code. Rows are first grouped by their (payment, sale price)
        /// pair, and the per-group sums are added up, so the end result equals the plain totals
        /// over all rows. For example, sales of (100, 60), (100, 60) and (50, 50) form two groups,
        /// (200, 120) and (50, 50), giving TotalSalePrice 250 and TotalPayAmount 170.
        /// </summary>
        private DailyReconciliation GetDailyreconciliationOutstandingAmount(int mastercode ,string branchname)
        {
            DailyReconciliation daily = new DailyReconciliation();
            var dOLReport =
                                                ClientContext.SaleControls
                                                                .Where(salecontrol => salecontrol.InvStatus == 2 && salecontrol.SaleLocation == branchname && salecontrol.RecMasterCode == mastercode)
                                                                .Select(
                                                                            salecontrol => new { 
                                                                                                TotalSalePrice = salecontrol.TotalSalePrice, 
                                                                                                TotalPaymentAmount = salecontrol.TotalPaymentAmount 
                                                                                            } 
                                                                       )
                                                                .GroupBy(
                                                                            salesresults => new { 
                                                                                                    TotalPaymentAmount = salesresults.TotalPaymentAmount, 
                                                                                                    TotalSalePrice = salesresults.TotalSalePrice 
                                                                                                }
                                                                        )
                                                                .Select(
                                                                            groupsaleresults => new { 
                                                                                                        totSalePrice = groupsaleresults.Sum(i => i.TotalSalePrice), 
                                                                                                        totPayAmt = groupsaleresults.Sum(b => b.TotalPaymentAmount) 
                                                                                                    }
                                                                        );
            // The list is used only to decide whether any groups exist.
            var dreconcileoutstandingreports = dOLReport.ToList();
            if (dreconcileoutstandingreports != null && dreconcileoutstandingreports.Count > 0)
            {
                // Each group adds its sums to the totals, so the values returned cover every
                // group read.
                foreach (var aid in dOLReport)
                {
                    // Each group's sums are added to the totals already held on the
                    // TotalOutStanding object.
                    decimal tsaleprice = aid.totSalePrice;
                    decimal tpaymentamount = aid.totPayAmt;
                    daily.TotalOutStanding.TotalPayAmount += tpaymentamount;
                    daily.TotalOutStanding.TotalSalePrice += tsaleprice;

                }
            }

            // When no sales match, the totals are left as the new DailyReconciliation initialised
            // them.
            return daily;
        }
    }
}
