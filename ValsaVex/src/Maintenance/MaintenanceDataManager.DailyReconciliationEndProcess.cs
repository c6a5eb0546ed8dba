/*
 * Manages the lifecycle of a daily reconciliation identified by a master code: ending it, undoing
 * it, and reading or adjusting its parts. Ending copies the caller's header fields onto the stored
 * DailyReconciliationControl row and stamps the reconciliation date and master code onto the
 * branch's sale details. It also stamps the date onto the matching sale payments and pay detail
 * rows, and writes the distinct sales reps as the header's employee name. Deleting resets those
 * links to zero and removes the header, detail and pay detail rows. All methods work through the
 * shared ClientContext, and writes are grouped under TransactionScope so that a failure rolls back
 * the whole set.
 */
#region Using
using ValsaVex.Db;
using ValsaVex.Publicmodels;
using ValsaVex.Sales;
using ValsaVex.Sales.Data;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Transactions;
using LinqKit;
using System.Data.SqlClient;
#endregion

namespace ValsaVex.Maintenance
{
    /// <summary>
    /// Central action class
    /// <remarks>
    /// This is a partial class, which by name means these class exists in more than one place or file but
    /// compiler is able to knit them at compile time.
    /// <para>This class is more of a central class and there are many partial class file extending this file.</para>
    /// <para>Some of the classes are more centric and hence there are lot of references to other calsses in this file</para>
    /// </remarks>
    /// </summary>
    public partial class MaintenanceDataManager : DataManager 
    {


        /// <summary>
        /// Undoes a reconciliation. Rows in SalePays, SaleDetails and SaleControls that point at
        /// masterCode get their link set back to zero, which is the value the unreconciled query in
        /// SalesReplistInformationBySaleDateAndTillIdAndMasterCode matches, and their
        /// reconciliation date cleared where they have one. The header, detail and pay detail rows
        /// for that code are then deleted. Returns true on success and false if any step throws.
        /// </summary>
        public Boolean DailyReconciliationDeleteEntry(int masterCode)
        {
            CpContext context = ClientContext;

            // Every SubmitChanges below runs inside this one ambient transaction, so the unlinking
            // and the deletes commit together only when Complete is reached; an exception skips
            // Complete and all of it is rolled back.
            using (TransactionScope tscope = new TransactionScope())
            {
                try
                {
                    // Each changed row is submitted as soon as it is edited; with no matching rows
                    // the loop does nothing and the method still goes on to the later steps.
                    List<SalePay> sppalst = context.SalePays.Where(salepay => salepay.ReconcileMasterRecord == masterCode).ToList();

                    foreach (SalePay sp in sppalst)
                    {
                        sp.ReconciledDate = null;
                        sp.ReconcileMasterRecord = 0;
                        sp.LastUpdated = DateTime.Now;
                        context.SubmitChanges();
                    }

                    List<SaleDetails> sourcetracdtl = context.SaleDetails.Where(saledetail => saledetail.RecMasterCode == masterCode).ToList();
                    foreach (SaleDetails sdtl in sourcetracdtl)
                    {
                        sdtl.RecDate = null;
                        sdtl.RecMasterCode = 0;
                        sdtl.LastUpdated = DateTime.Now;
                        context.SubmitChanges();
                    }

                    // Sale headers carry no reconciliation date here, only the link, which is
                    // reset to zero.
                    List<SaleControl> sale = context.SaleControls.Where(salecontrol => salecontrol.RecMasterCode == masterCode).ToList();
                    foreach (SaleControl ss in sale)
                    {
                        ss.RecMasterCode = 0;
                        ss.LastUpdated = DateTime.Now;
                        context.SubmitChanges();
                    }


                    //Delete from DailyReconciliationControl
                    DailyReconciliationControl drec = context.DailyReconciliationControl.Where(recheader => recheader.Code == masterCode).SingleOrDefault();
                    // A missing header is not an error; the detail and pay detail deletes still
                    // run, so the call can clear leftover rows for a code whose header is already
                    // gone.
                    if (drec != null)
                    {
                        context.DailyReconciliationControl.DeleteOnSubmit(drec);
                        context.SubmitChanges();
                    }


                    //Delete from DailyReconciliationDetails
                    List<DailyReconciliationDetails> recdetails = context.DailyReconciliationDetails.Where(recdetail => recdetail.MasterCode == masterCode).ToList();
                    if (recdetails != null && recdetails.Count > 0)
                    {
                        context.DailyReconciliationDetails.DeleteAllOnSubmit(recdetails);
                        context.SubmitChanges();
                    }


                    //Delete from DailyReconciliationPayDetails
                    List<DailyReconciliationPayDetails> recpaydetails = context.DailyReconciliationPayDetails.Where(recpay => recpay.MasterCode == masterCode).ToList();
                    if (recpaydetails != null && recpaydetails.Count > 0)
                    {
                        context.DailyReconciliationPayDetails.DeleteAllOnSubmit(recpaydetails);
                        context.SubmitChanges();
                    }



                    tscope.Complete();

                }
                catch (Exception ex)
                {
                    // Returning false here leaves the scope without Complete, so every change made
                    // above is rolled back.
                    tscope.Dispose();
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Copies only the caller's manual payment amount onto the stored pay detail row found by
        /// ReconConcilePayDetailCode and returns the saved row mapped back to the public model, or
        /// null when the save fails.
        /// </summary>
        public PublicModelInformation.DailyReconciliationPayDetails DailyReconciliationUpdateReconciliationPayDetails(Publicmodels.PublicModelInformation.DailyReconciliationPayDetails dailyreconciliationpaydetails)
        {
            CpContext context = ClientContext;

            int code = dailyreconciliationpaydetails.ReconConcilePayDetailCode;

            // Single throws when no row or more than one row matches, so an unknown code raises an
            // exception from this call.
            DailyReconciliationPayDetails reconciliationpaydetails = context.DailyReconciliationPayDetails.
                                                              Where(DailyReconciliationPayDetailPredicate.isCode(code)).
                                                              Single();
            PublicModelInformation.DailyReconciliationPayDetails dailyreconciliationpaydetail;

            if (reconciliationpaydetails != null && reconciliationpaydetails.Code > 0)
            {
                // The public model holds the amount as decimal while the stored column is double,
                // so it is converted here and converted back in
                // ParseReconciliationPayDetailsEntryPublic.
                reconciliationpaydetails.ManualPaymentAmount = (double)dailyreconciliationpaydetails.ManualPayAmount;

                try
                {
                    context.SubmitChanges();
                    dailyreconciliationpaydetail = ParseReconciliationPayDetailsEntryPublic(reconciliationpaydetails);

                }
                catch (Exception ex)
                {
                    dailyreconciliationpaydetail = null;
                }

            }
            else
            {
                return null;
            }
            return dailyreconciliationpaydetail;
        }



        /// <summary>
        /// Maps a stored pay detail row to its public model, turning the double amounts into
        /// decimals; ReconConcilePayDetailCode carries the row's Code so a later update can find
        /// the same row.
        /// </summary>
        private PublicModelInformation.DailyReconciliationPayDetails ParseReconciliationPayDetailsEntryPublic(Sales.Data.DailyReconciliationPayDetails reconciliationpaydetails)
        {
            PublicModelInformation.DailyReconciliationPayDetails DailyReconpairentPaydetails = new Publicmodels.PublicModelInformation.DailyReconciliationPayDetails
            {
                ReconConcilePayDetailCode = reconciliationpaydetails.Code,
                ManualPayAmount = (Decimal)reconciliationpaydetails.ManualPaymentAmount,
                PayAmount = (Decimal)reconciliationpaydetails.PaymentAmount,
                PayType = reconciliationpaydetails.PaymentType,
                ReconcileDate = reconciliationpaydetails.ReconcileDate,
            };
            return DailyReconpairentPaydetails;
        }

        /// <summary>
        /// Ends a reconciliation. Returns null when no header exists for the code, when the first
        /// save fails, or when the header's branch name resolves to no branch. Returns false when a
        /// later save fails, and true once all steps commit.
        /// </summary>
        public Object DailyReconciliationEndProcess(PublicModelInformation.DailyReconciliationHeader dailyreconciliationheader)
        {
            String branchName = String.Empty;
            Int16 branchCode = 0;
            DateTime? ReconcileDate = null;
            int tillnumber = 0;
            int masterCode = 0;
            CpContext context = ClientContext;

            DailyReconciliationControl reconheader = context.DailyReconciliationControl.Where(DailyReconciliationControlPredicate.isMasterCoderExists(dailyreconciliationheader.Code)).SingleOrDefault();

            // The caller's header fields, the completed flag of 1 and the end timestamp are
            // applied in memory first and written by the first SubmitChanges inside the scope.
            if (reconheader != null && reconheader.Code > 0)
            {
                reconheader.Slip = dailyreconciliationheader.Slip;
                reconheader.Note = dailyreconciliationheader.Notes;
                reconheader.EmployeeName = dailyreconciliationheader.Employees;
                reconheader.Bag = dailyreconciliationheader.BagTag;
                reconheader.Signature = dailyreconciliationheader.Signed;
                reconheader.HowNote = dailyreconciliationheader.HowNote;
                reconheader.Banked = dailyreconciliationheader.Banked;
                reconheader.DailyreconciliationCompleted = 1;
                reconheader.EndTimestamp = DateTime.Now;
                reconheader.EndNotes = dailyreconciliationheader.EndNotes;
                tillnumber = dailyreconciliationheader.Till;
                ReconcileDate = dailyreconciliationheader.ReconciliationDate;
                // The inner scopes below use the default option, which joins this ambient
                // transaction, so their Complete calls commit nothing by themselves; the sale
                // detail, payment and header changes are committed only when this outer scope
                // completes.
                using (TransactionScope tscope = new TransactionScope())
                {
                    try
                    {
                        context.SubmitChanges();
                    }
                    catch (Exception ex)
                    {
                        tscope.Dispose();
                        return null;
                    }
                    using (TransactionScope transactionbranch = new TransactionScope())
                    {
                        masterCode = reconheader.Code;
                        // The stored header's reconciliation date replaces the one passed in, so
                        // the dates written below come from the saved header.
                        ReconcileDate = reconheader.ReconciliationDate;
                        // The first branch returned for the name supplies the numeric code used to
                        // filter sale headers and the name used to filter sale payments; PCode
                        // must parse as a 16-bit integer or Int16.Parse throws.
                        IList<ValsaVex.Data.SalesRepList> branchlst = this.GetBranchByName(reconheader.BranchName);
                        if (branchlst != null && branchlst.Count > 0)
                        {
                            branchCode = Int16.Parse(branchlst[0].PCode);
                            branchName = branchlst[0].Name;
                        }
                        else
                        {
                            // Returning here disposes both scopes without Complete, so the header
                            // update made above is rolled back as well.
                            return null;
                        }


                        // Invoices are taken from this branch's sale headers already linked to the
                        // master code, and every sale detail line on those invoices receives the
                        // reconciliation date and master code.
                        List<Int32> invoices = context.SaleControls.Where(saledata => saledata.BranchCode == branchCode && saledata.RecMasterCode == masterCode).Select(saledata => saledata.Invoice).ToList();

                        List<SaleDetails> Sales = context.SaleDetails.Where(SaleDetailsPredicate.InvoiceNumbersAre(invoices)).ToList();

                        foreach (SaleDetails sd in Sales)
                        {
                            sd.RecDate = ReconcileDate;
                            sd.RecMasterCode = masterCode;
                            context.SubmitChanges();
                        }

                        transactionbranch.Complete(); // sale table is completed

                    }


                    // now sale pay start
                    using (TransactionScope transactionpay = new TransactionScope())
                    {
                        // Payments at this branch name and till that carry the master code are
                        // selected, and each gets the reconciliation date.
                        List<SalePay> saplst = context.SalePays.Where(salpay =>
                                                                    salpay.SaleLocation == branchName
                                                                    && salpay.ReconcileMasterRecord == masterCode
                                                                    && salpay.TillId == tillnumber).ToList();

                        if (saplst != null && saplst.Count > 0)
                        {
                            foreach (SalePay sp in saplst)
                            {
                                sp.ReconcileMasterRecord = masterCode;
                                sp.ReconciledDate = ReconcileDate;
                                try
                                {
                                    context.SubmitChanges();
                                }
                                catch
                                {

                                    transactionpay.Dispose();
                                    // Returning false leaves the ambient transaction incomplete,
                                    // so the header and sale detail changes are rolled back too.
                                    return false;
                                }
                            }
                        }

                        //EmployeeName
                        String sl = this.SalesReplistInformationBySaleDateAndTillIdAndMasterCode(ReconcileDate.Value, ReconcileDate.Value, branchName, tillnumber, masterCode);

                        // Single throws if the header cannot be found at this point, and the
                        // exception leaves the ambient transaction incomplete.
                        DailyReconciliationControl recheader = context.DailyReconciliationControl.Where(DailyReconciliationControlPredicate.isMasterCoderExists(masterCode)).Single();
                        Boolean recheaderavilable = recheader != null && recheader.Code > 0;
                        if (recheaderavilable)
                        {

                            // The comma-joined rep list replaces the employee names copied from
                            // the caller earlier; with a master code above zero that query selects
                            // by branch and master code and does not look at the dates.
                            recheader.EmployeeName = sl.ToString();
                            recheader.DailyreconciliationCompleted = 1;

                            try
                            {
                                context.SubmitChanges();
                            }
                            catch
                            {
                                transactionpay.Dispose();
                                return false;
                            }
                        }




                        List<DailyReconciliationPayDetails> recPaylst = context.DailyReconciliationPayDetails.Where(o => o.MasterCode == masterCode).ToList();

                        // Pay detail rows for the master code get the reconciliation date only
                        // when the header was found and updated above.
                        if (recheaderavilable)
                        {
                            foreach (DailyReconciliationPayDetails reca in recPaylst)
                            {
                                reca.ReconcileDate = ReconcileDate;
                                try
                                {
                                    context.SubmitChanges();
                                }
                                catch
                                {
                                    transactionpay.Dispose();
                                    return false;
                                }
                            }
                        }
                        transactionpay.Complete();

                    }
                    // Completing the outer scope is what commits every change made since the first
                    // SubmitChanges.
                    tscope.Complete();
                    return true;
                }
            }
            else
            {
                return null;
            }
        }



        /// <summary>
        /// Builds a comma-separated list of distinct sales reps from sale headers joined to sale
        /// payments by invoice at the given branch location. A master code above zero selects rows
        /// reconciled under that code. Zero selects unreconciled rows whose sale dates fall between
        /// the start of startdate and 23:59 of enddate.
        /// </summary>
        internal String SalesReplistInformationBySaleDateAndTillIdAndMasterCode(DateTime startdate, DateTime enddate, String branchname, int tillid, int mastercode)
        {
            CpContext context = ClientContext;
            String items = String.Empty;

            // Times are widened to whole days, so a startdate at 14:30 becomes 00:00:00 of that
            // day and an enddate becomes 23:59:00 of its day.
            DateTime salestartdate = new DateTime(startdate.Year, startdate.Month, startdate.Day, 0, 0, 0);
            DateTime saleenddate = new DateTime(enddate.Year, enddate.Month, enddate.Day, 23, 59, 00);

            List<String> results = null;

            if (mastercode > 0)
            {
                results = (from saleheader in context.SaleControls
                           join
                               salepay in context.SalePays
                           on saleheader.Invoice equals salepay.Invoice
                           where saleheader.SaleLocation == branchname
                                 && saleheader.RecMasterCode == mastercode
                                 && salepay.ReconcileMasterRecord == mastercode
                           select saleheader.SalesRep).Distinct().ToList();
            }
            else
            {
                results = (from saleheader in context.SaleControls
                           join
                               salepay in context.SalePays
                           on saleheader.Invoice equals salepay.Invoice
                           where saleheader.SaleLocation == branchname
                                 && saleheader.SaleDate >= salestartdate
                                 && saleheader.SaleDate <= saleenddate
                                 && saleheader.RecMasterCode == 0
                                  && salepay.ReconcileMasterRecord == 0
                           select saleheader.SalesRep).Distinct().ToList();


            }


            if (results != null && results.Count > 0)
            {
                // Empty rep names are dropped before joining; for reps A, empty and B the result
                // is "A,B", and when nothing is left an empty string is returned.
                items = String.Join(",", results.Where(i => i != "").ToList());
            }
            if (!String.IsNullOrWhiteSpace(items))
            {
                return items;
            }
            else
            {
                return String.Empty;
            }
        }



        /// <summary>
        /// Returns true when the number of pay detail rows whose Code is in the list equals the
        /// list's length. An empty list gives 0 against 0 and returns true. A repeated code such as
        /// 5, 5 with one matching row gives 1 against 2 and returns false.
        /// </summary>
        public Boolean DailyReconciliationCheckPaymentdetailWithCode(List<int> listofcodes)
        {
            CpContext context = ClientContext;
            int listofcodescount = listofcodes.Count();
            return context.DailyReconciliationPayDetails.
                Where(i => listofcodes.Contains(i.Code)).Count() == listofcodescount;
        }

        /// <summary>
        /// True only when a pay detail row matches the code and has a positive Code.
        /// </summary>
        public Boolean DailyReconciliationCheckPaymentdetailsByCode(int detailcode)
        {
            DailyReconciliationPayDetails reconciliationpaydetails = ClientContext.DailyReconciliationPayDetails.Where(DailyReconciliationPayDetailPredicate.isCode(detailcode)).SingleOrDefault();
            if (reconciliationpaydetails != null && reconciliationpaydetails.Code > 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns the stored header entity for the master code as an Object, or null when none is
        /// found or its Code is not positive.
        /// </summary>
        public Object DailyReconciliationCheckMasterCode(int mastercode)
        {
            DailyReconciliationControl reconheader = ClientContext.DailyReconciliationControl.Where(DailyReconciliationControlPredicate.isMasterCoderExists(mastercode)).SingleOrDefault();
            if (reconheader != null && reconheader.Code > 0)
            {
                return reconheader;
            }
            return null;
        }

        /// <summary>
        /// Maps each cash adjustment row for the master code to the public model, with Operation
        /// carried as SystemOperation; returns null rather than an empty list when there are none.
        /// </summary>
        public IList<PublicModelInformation.DailyReconciliationCashAdjustment> DailyReconciliationCashLogByMasterCode(int mastercode)
        {
            CpContext context = ClientContext;
            List<PublicModelInformation.DailyReconciliationCashAdjustment> cashadjlist = new List<PublicModelInformation.DailyReconciliationCashAdjustment>();
            List<DailyReconciliationCashAdjustment> dailycashadjusts = context.DailyReconciliationCashAdjustment.Where(i => i.MasterCode == mastercode).ToList();
            if (dailycashadjusts != null && dailycashadjusts.Count > 0)
            {
                foreach (DailyReconciliationCashAdjustment array in dailycashadjusts)
                {
                    cashadjlist.Add(new PublicModelInformation.DailyReconciliationCashAdjustment
                    {
                        Code = array.Code,
                        MasterCode = array.MasterCode,
                        OriginalAmount = array.OriginalAmount,
                        AdjustmentAmount = array.AdjustmentAmount,
                        SystemOperation = array.Operation,
                        UserName = array.UserName,
                        CreatedDate = array.CreatedDate
                    });
                }
                if (cashadjlist.Count > 0)
                {
                    return cashadjlist;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Looks up the reconciliation detail row matching both codes and copies its cash figures
        /// and denomination into a new public model, with PreviousCash carried as CashPrevious;
        /// returns null when no row is found.
        /// </summary>
        public PublicModelInformation.DailyReconciliationDetails DailyReconciliationCheckMasterCodeAndDetailCode(int mastercode, int detailcode)
        {
            CpContext context = ClientContext;
            PublicModelInformation.DailyReconciliationDetails reconciliationdetailpublic = new PublicModelInformation.DailyReconciliationDetails();
            DailyReconciliationDetails reconciliationdetail = context.DailyReconciliationDetails.Where(DailyReconciliationDetailPredicate.isMasterCodeAndDSetailCodeExists(mastercode, detailcode)).SingleOrDefault();
            if (reconciliationdetail != null && reconciliationdetail.Code > 0)
            {
                reconciliationdetailpublic.Code = reconciliationdetail.Code;
                reconciliationdetailpublic.MasterCode = reconciliationdetail.MasterCode;
                reconciliationdetailpublic.CashBalance = reconciliationdetail.CashBalance;
                reconciliationdetailpublic.CashBank = reconciliationdetail.CashBank;
                reconciliationdetailpublic.CashClose = reconciliationdetail.CashClose;
                reconciliationdetailpublic.CashOpen = reconciliationdetail.CashOpen;
                reconciliationdetailpublic.CashPrevious = reconciliationdetail.PreviousCash;
                reconciliationdetailpublic.Denomination = reconciliationdetail.Denomination;
                return reconciliationdetailpublic;
            }
            return null;
        }
    }
}
