/*
 * Loads and saves a branch till's daily reconciliation, and serves the data-sync reads of product
 * tables. The update method writes the header note, cash detail rows and payment amounts through
 * the shared ClientContext. It then passes a header built from the input to
 * DailyReconciliationCreateFirst, which loads the stored reconciliation by code, or for a header
 * without one finds or creates the control row for that branch, till and day and marks the till's
 * sales first. DailyReconciliationLoad instead fills a DailyReconciliation from six result sets of
 * a stored procedure. Each sync read returns a product table, whole or filtered by a modified-date
 * predicate, as a list.
 */
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.Inventory;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;
using ValsaVex.Maintenance.Entity;
using ValsaVex.Publicmodels;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Sales.Data;
using ValsaVex.Security.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Script.Serialization;
using QRCoder;
using System.Transactions;
using System.Net.Mail;
using ValsaVex.Security;
using ValsaVex.Security.Entity;
using ValsaVex.Sales.Entity;
using ValsaVex.Purchasing;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        #region Daily Reonciliation
        /// <summary>
        /// Lists the payment types of the pay detail rows under one master code; an empty result
        /// comes back as null, not as an empty list, so callers must check for null.
        /// </summary>
        private IList<string> GetDailyreconciliationPayTypeByMasterCode(int mastercode)
        {
            var userlist =
                ClientContext.DailyReconciliationPayDetails.Where(
                    reconciliationpay => reconciliationpay.MasterCode == mastercode).Select(
                        reconciliationpay => reconciliationpay.PaymentType).ToList();
            if (userlist.Count <= 0)
                return null;
            return userlist;
        }


        /// <summary>
        /// Fetches every detail row under the master code through the shared predicate; as with the
        /// pay-type lookup, no rows gives null.
        /// </summary>
        private IList<ValsaVex.Sales.Data.DailyReconciliationDetails> GetDailyreconciliationDetailsByMasterCode(int mastercoder)
        {
            var da = ClientContext.DailyReconciliationDetails.Where(DailyReconciliationDetailPredicate.isMasterCodeExists(mastercoder)).ToList();
            if (da == null || da.Count <= 0)
                return null;
            return da;
        }
        /// <summary>
        /// Returns the single control row for the master code, or null when there is none or its
        /// Code is not positive. SingleOrDefault throws InvalidOperationException if the predicate
        /// matches more than one row.
        /// </summary>
        private DailyReconciliationControl GetDailyreconciliationByMasterCode(int mastercode)
        {
            var details =
                ClientContext.DailyReconciliationControl.Where(
                    DailyReconciliationControlPredicate.isMasterCoderExists(mastercode)).SingleOrDefault();

            if (details != null && details.Code > 0)
                return details;
            return null;
        }

        /// <summary>
        /// Writes the edited reconciliation back in three passes (header note, cash details,
        /// payment amounts), each change saved by its own SubmitChanges, then returns the
        /// reconciliation read back through DailyReconciliationCreateFirst, or null when nothing
        /// could be loaded.
        /// </summary>
        public object DailyReconciliationUpdateReconciliationCollection(DailyReconciliation reconciliation)
        {
            var dbx = ClientContext;
            var reconheader = reconciliation.ReconciliationHeader;
            var recondetails = reconciliation.ReconciliationDetails;
            var reconPayDetails = reconciliation.ReconciliationPayDetails;

            // A header counts only with a positive Code; with Code 0 its note is not saved here,
            // and the header later goes down the find-or-create path in
            // DailyReconciliationCreateFirst.
            bool isValidreconheder = reconheader != null && reconheader.Code > 0 ? true : false;
            bool isValidrecondetails = recondetails != null && recondetails.Count > 0 ? true : false;
            if (isValidreconheder)
            {
                var gen =
                dbx.DailyReconciliationControl.Where(
                    DailyReconciliationControlPredicate.isMasterCoderExists(reconheader.Code)).SingleOrDefault();

                // Only Note is copied onto the stored control row; every other header field sent
                // in is left out of this pass.
                if (gen != null && gen.Code > 0)
                {
                    gen.Note = reconheader.Notes;
                    dbx.SubmitChanges();
                }


            }
            if (isValidrecondetails)
            {
                foreach (var detail in recondetails)
                {
                    // A detail row is matched on both its master code and its own code, so the
                    // same Code under another master code is not touched. More than one match
                    // makes SingleOrDefault throw.
                    var recondetails1 = dbx.DailyReconciliationDetails.Where(DailyReconciliationDetailPredicate.isMasterCodeExists(detail.MasterCode)).Where(DailyReconciliationDetailPredicate.isCodeExists(detail.Code)).SingleOrDefault();
                    if (recondetails1 != null && recondetails1.Code > 0)
                    {
                        // An existing row takes only the new opening and closing cash; its
                        // denomination, bank and balance keep their stored values.
                        recondetails1.CashOpen = detail.CashOpen;
                        recondetails1.CashClose = detail.CashClose;
                        dbx.SubmitChanges();
                    }
                    else
                    {
                        // With no matching row, or one whose Code is 0, a new row is built:
                        // previous cash, bank and balance start at 0 and Denomination takes the
                        // incoming CashOpen. For example, input with CashOpen 200 and CashClose
                        // 350 is stored as Denomination 200, CashOpen 200, CashClose 350.
                        var newdetail = new ValsaVex.Sales.Data.DailyReconciliationDetails
                            {
                                Code = 0,
                                CashBalance = 0,
                                CashBank = 0,
                                CashClose = detail.CashClose,
                                Denomination = detail.CashOpen,
                                MasterCode = detail.MasterCode,
                                CashOpen = detail.CashOpen,
                                PreviousCash = 0
                            };
                        dbx.DailyReconciliationDetails.InsertOnSubmit(newdetail);
                        dbx.SubmitChanges();
                    }
                }
            }

            bool isValidrecondepaydetails = reconPayDetails != null && reconPayDetails.Count > 0 ? true : false;
            if (isValidrecondepaydetails)
            {
                foreach (var reconciliationPayDetail in reconPayDetails)
                {
                    // Pay detail rows are matched by ReconConcilePayDetailCode alone; unlike cash
                    // details, an input with no stored match is skipped and never inserted.
                    var recondetailsForPay =
                        dbx.DailyReconciliationPayDetails.Where(
                            DailyReconciliationPayDetailPredicate.isCode(reconciliationPayDetail.ReconConcilePayDetailCode)).SingleOrDefault();
                    if (recondetailsForPay != null && recondetailsForPay.Code > 0)
                    {
                        recondetailsForPay.PaymentAmount = Convert.ToDouble(reconciliationPayDetail.PayAmount);
                        dbx.SubmitChanges();
                    }

                }
            }


            // Only Code, BranchName, ReconciliationDate and Till are carried over. With a positive
            // Code that is all DailyReconciliationCreateFirst reads; with Code 0 it also reads
            // ShiftNumber, ShiftTimes, Employees and CreatedBy, which this new header does not
            // set.
            var dailyreconciliationHeader = new DailyReconciliationHeader();
            dailyreconciliationHeader.Code = reconheader.Code;
            dailyreconciliationHeader.BranchName = reconheader.BranchName;
            dailyreconciliationHeader.ReconciliationDate = reconheader.ReconciliationDate;
            dailyreconciliationHeader.Till = reconheader.Till;

            var Reconciliation = DailyReconciliationCreateFirst(dailyreconciliationHeader);
            if (Reconciliation != null)
            {
                return Reconciliation;
            }
            return null;

        }
        /// <summary>
        /// Gives the reconciliation of the header's branch, day and till. A header with a Code is
        /// loaded as stored. Without one, the reconciliation already held for that branch, day and
        /// till is used, or else its header row is created first; the day's sales of the till
        /// are then tied to it before it is loaded. Null when nothing can be loaded.
        /// </summary>
        private DailyReconciliation DailyReconciliationCreateFirst(DailyReconciliationHeader dailyreconciliationheader)
        {
            int masterCode = dailyreconciliationheader.Code;
            // Code 0 or below means the header is not yet stored, so the control row is looked up
            // by branch, till and calendar day instead.
            if (masterCode <= 0)
            {
                var dbx = ClientContext;
                // Only the date part is compared, so a header timed 14:30 matches a control row
                // saved for 00:00 of the same day.
                DateTime reconciliationDay = dailyreconciliationheader.ReconciliationDate.Date;
                // FirstOrDefault yields 0 when no row matches, which the next check treats as not
                // found; if several rows share branch, till and day, the first one returned is
                // used.
                masterCode = dbx.DailyReconciliationControl
                                .Where(d => d.BranchName == dailyreconciliationheader.BranchName && d.TillNumber == dailyreconciliationheader.Till
                                            && d.ReconciliationDate.HasValue && d.ReconciliationDate.Value.Date == reconciliationDay)
                                .Select(d => d.Code).FirstOrDefault();
                if (masterCode <= 0)
                {
                    // The new control row stores the day without its time part, so a later lookup
                    // on this path for the same day finds it instead of creating another.
                    var reconciliationControl = new DailyReconciliationControl
                    {
                        BranchName = dailyreconciliationheader.BranchName,
                        ReconciliationDate = dailyreconciliationheader.ReconciliationDate.Date,
                        TillNumber = dailyreconciliationheader.Till,
                        Shift = dailyreconciliationheader.ShiftNumber,
                        ShiftTimes = dailyreconciliationheader.ShiftTimes,
                        EmployeeName = dailyreconciliationheader.Employees,
                        CreatedBy = dailyreconciliationheader.CreatedBy ?? string.Empty,
                        Createddate = DateTime.Now,
                        LastUpdated = DateTime.Now
                    };
                    dbx.DailyReconciliationControl.InsertOnSubmit(reconciliationControl);
                    dbx.SubmitChanges();
                    // The new row's Code is read only after SubmitChanges, since the insert is not
                    // written to the database before then.
                    masterCode = reconciliationControl.Code;
                }

                // Sales are marked for both a found and a newly created row, passing the header's
                // full ReconciliationDate with its time; a header that already had a Code skips
                // this step.
                MarkDailyReconciliationSales(dailyreconciliationheader.BranchName, dailyreconciliationheader.Till, masterCode, dailyreconciliationheader.ReconciliationDate);
            }

            return DailyReconciliationLoadByMasterCode(masterCode);
        }

        /// <summary>
        /// Builds a reconciliation from the stored procedure's result sets without using the shared
        /// context. The result is never null: with no result sets an empty DailyReconciliation
        /// comes back.
        /// </summary>
        public DailyReconciliation DailyReconciliationLoad(string requestdate, string branchname, string shift, string requesteduser, string tillid)
        {
            var dbx = ClientContext;
            var ReconciliationCollection = new DailyReconciliation();
            var ds = new DataSet();
            string query = "usp_cp_DailyRec_CreateLoad";
            // A CpContext is created only for its connection string; the command runs on a
            // separate SqlConnection, and all three are disposed before any results are read.
            using (var conn = DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                using (var myConnection = new SqlConnection(conn.Connection.ConnectionString))
                {
                    using (SqlCommand myCommand = new SqlCommand(query, myConnection))
                    {
                        myCommand.CommandType = CommandType.StoredProcedure;
                        // Null arguments are sent as empty strings; every value, the date
                        // included, goes to the procedure as text.
                        myCommand.Parameters.AddWithValue("@txtDate", requestdate ?? string.Empty);
                        myCommand.Parameters.AddWithValue("@Branch", branchname ?? string.Empty);
                        myCommand.Parameters.AddWithValue("@Shift", shift ?? string.Empty);
                        myCommand.Parameters.AddWithValue("@CreatedBy", requesteduser ?? string.Empty);
                        myCommand.Parameters.AddWithValue("@TillId", tillid ?? string.Empty);

                        SqlDataAdapter sda = new SqlDataAdapter(myCommand);
                        // Fill opens and closes the connection itself and puts each result set of
                        // the procedure into its own table, in order.
                        sda.Fill(ds);
                    }
                }
            }
            // Once any table is present, all six are read by index, so the procedure must return
            // six result sets; with fewer, the first missing index throws.
            if (ds != null && ds.Tables.Count > 0)
            {
                var dt1 = ds.Tables[0];
                if (dt1 != null && dt1.Rows.Count > 0)
                {
                    // Each row becomes a cash detail entry. The casts unbox, so Code and
                    // MasterCode must come back as int and the cash columns as decimal; a NULL in
                    // any of them throws InvalidCastException.
                    foreach (DataRow row in dt1.Rows)
                    {
                        object PayTypeCode = row["Code"];
                        object Denomination = row["Denomination"];
                        object CashPrevious = row["CashPrev"];
                        object CashOpen = row["CashOpen"];
                        object CashClose = row["CashClose"];
                        object CashBank = row["CashBank"];
                        object CashBalance = row["CashBal"];
                        object MasterCode = row["MasterCode"];

                        ReconciliationCollection.ReconciliationDetails.Add(new ValsaVex.Publicmodels.PublicModelInformation.DailyReconciliationDetails
                            {
                                Code = (int)PayTypeCode,
                                Denomination = (decimal)Denomination,
                                CashPrevious = (decimal)CashPrevious,
                                CashOpen = (decimal)CashOpen,
                                CashClose = (decimal)CashClose,
                                CashBank = (decimal)CashBank,
                                CashBalance = (decimal)CashBalance,
                                MasterCode = (int)MasterCode
                            });

                    }
                }


                // Pay details: date, code, amounts and IsCash are unboxed to exact types, and
                // PayType has no DBNull check, so a NULL there throws as well.
                var dt2 = ds.Tables[1];
                if (dt2 != null && dt2.Rows.Count > 0)
                {
                    foreach (DataRow row in dt2.Rows)
                    {
                        object Recdate = row["RecDate"];
                        object DetCode = row["DetCode"];
                        object PayType = row["PayType"];
                        object PayAmt = row["PayAmt"];
                        object ManPayAmt = row["ManPayAmt"];
                        object isCash = row["IsCash"];

                        ReconciliationCollection.ReconciliationPayDetails.Add(new ValsaVex.Publicmodels.PublicModelInformation.DailyReconciliationPayDetails
                        {
                            ReconcileDate = (DateTime)Recdate,
                            ReconConcilePayDetailCode = (int)DetCode,
                            PayType = (string)PayType,
                            PayAmount = (decimal)PayAmt,
                            ManualPayAmount = (decimal)ManPayAmt,
                            IsCash = (int)isCash
                        });

                    }
                }

                // Only the first header row is read; any further rows are ignored.
                var dt3 = ds.Tables[2];
                if (dt3 != null && dt3.Rows.Count > 0)
                {
                    var row = dt3.Rows[0];

                    object Code = row["Code"];
                    object Branch = row["Branch"];
                    object RecDate = row["RecDate"];
                    object Employees = row["Employees"];
                    object ShiftTimes = row["ShiftTimes"];
                    object Shifts = row["Shift"];
                    object Till = row["Till"];
                    object Slip = row["Slip"];
                    object ePay = row["ePay"];
                    object Bag = row["Bag"];
                    object Notes = row["Notes"];
                    object Signed = row["Signed"];
                    object Banked = row["Banked"];
                    object How = row["How"];
                    object ShiftStaus = row["ShiftStatus"];
                    object CreatedBy = row["CreatedBy"];

                    // Nullable text columns below fall back to an empty string, but Code, Branch,
                    // RecDate, Shift, Till, ePay and ShiftStatus have no such check and must be
                    // non-null with types int, string, DateTime, short, short, double and bool.
                    ReconciliationCollection.ReconciliationHeader.Code = (int)Code;
                    ReconciliationCollection.ReconciliationHeader.BranchName = (string)Branch;
                    ReconciliationCollection.ReconciliationHeader.ReconciliationDate = (DateTime)RecDate;
                    ReconciliationCollection.ReconciliationHeader.Employees = (DBNull.Value == Employees) ? "" : (string)Employees;
                    ReconciliationCollection.ReconciliationHeader.ShiftTimes = (DBNull.Value == ShiftTimes) ? "" : (string)ShiftTimes;
                    ReconciliationCollection.ReconciliationHeader.ShiftNumber = (short)Shifts;
                    ReconciliationCollection.ReconciliationHeader.Till = (short)Till;
                    ReconciliationCollection.ReconciliationHeader.Slip = (DBNull.Value == Slip) ? "" : (string)Slip;
                    ReconciliationCollection.ReconciliationHeader.EPay = (double)ePay;
                    ReconciliationCollection.ReconciliationHeader.BagTag = (DBNull.Value == Bag) ? "" : (string)Bag;
                    ReconciliationCollection.ReconciliationHeader.Notes = (DBNull.Value == Notes) ? "" : (string)Notes;
                    ReconciliationCollection.ReconciliationHeader.Signed = (DBNull.Value == Signed) ? "" : (string)Signed;
                    ReconciliationCollection.ReconciliationHeader.Banked = (DBNull.Value == Banked) ? "" : (string)Banked;
                    ReconciliationCollection.ReconciliationHeader.HowNote = (DBNull.Value == How) ? "" : (string)How;
                    ReconciliationCollection.ReconciliationHeader.ShiftStatus = (bool)ShiftStaus;
                    ReconciliationCollection.ReconciliationHeader.CreatedBy = (DBNull.Value == CreatedBy) ? "" : (string)CreatedBy;

                }

                // When this set is empty, OtherPayments.TotalSalePrice is not set here and keeps
                // whatever the new DailyReconciliation holds.
                var dt4 = ds.Tables[3];
                if (dt4 != null && dt4.Rows.Count > 0)
                {
                    decimal totSalePrice1 = (decimal)dt4.Rows[0]["TotSalePrice"];


                    ReconciliationCollection.OtherPayments.TotalSalePrice = totSalePrice1;

                }

                // Outstanding sale and payment totals come from the first row only; an empty set
                // leaves both untouched.
                var dt5 = ds.Tables[4];
                if (dt5 != null && dt5.Rows.Count > 0)
                {
                    var row = dt5.Rows[0];
                    decimal totSalePrice1 = (decimal)row["totSalePrice"];
                    decimal totPayAmt1 = (decimal)row["totPayAmt"];

                    ReconciliationCollection.TotalOutStanding.TotalSalePrice = totSalePrice1;
                    ReconciliationCollection.TotalOutStanding.TotalPayAmount = totPayAmt1;

                }

                //for displaying process status
                var dt6 = ds.Tables[5];
                // ProcessFlag copies IsCreate from the first row; an empty set leaves it unset
                // here.
                if (dt6 != null && dt6.Rows.Count > 0)
                {

                    bool IsCreate = (bool)dt6.Rows[0]["IsCreate"];
                    ReconciliationCollection.ProcessStatus.ProcessFlag = IsCreate;

                }

            }
            return ReconciliationCollection;

        }

        #endregion

        #region DataSync

        #region For Product Modifier Include..


        /// <summary>
        /// With a date, only rows passing the modified-date predicate are returned; with null, the
        /// whole ProductItemGroupInclude table is.
        /// </summary>
        public IList<ProductItemGroupInclude> GetProductItemExtraGroupItemCollectionByModifiedDateDataSync(DateTime? modifieddate)
        {
            var dbx = ClientContext;

            IEnumerable<ProductItemGroupInclude> iaccs = null;

            bool isValid = modifieddate.HasValue;

            // ToList runs inside the using block so the deferred query executes while the no-lock
            // scope is still open; returning the bare query would run it after disposal.
            using (CreateNoLockTransaction())
            {
                if (isValid)
                    iaccs = dbx.ProductItemGroupInclude.Where(ProductItemGroupIncludePredicate.isLastModifiedDateGreater(modifieddate.Value));
                else
                    iaccs = dbx.ProductItemGroupInclude;
                return iaccs.ToList();
            }
        }

        /// <summary>
        /// Same as the method above, but the filter takes a DateTimeOffset and uses the UTC
        /// predicate.
        /// </summary>
        public IList<ProductItemGroupInclude> GetProductItemExtraGroupItemCollectionByModifiedDateDataSyncUTC(DateTimeOffset? modifieddateutc)
        {
            var dbx = ClientContext;

            IEnumerable<ProductItemGroupInclude> iaccs = null;

            bool isValid = modifieddateutc.HasValue;

            using (CreateNoLockTransaction())
            {
                if (isValid)
                    iaccs = dbx.ProductItemGroupInclude.Where(ProductItemGroupIncludePredicate.isModifieddateGreaterUTC(modifieddateutc.Value));
                else
                    iaccs = dbx.ProductItemGroupInclude;
                return iaccs.ToList();
            }
        }


        /// <summary>
        /// Same shape for ProductItemGroup: null returns every row, a date returns the rows its
        /// predicate accepts.
        /// </summary>
        public IList<ProductItemGroup> GetProductItemGroupCollectionByModifiedDateDataSync(DateTime? modifieddate)
        {
            var dbx = ClientContext;

            IEnumerable<ProductItemGroup> iaccs = null;

            bool isValid = modifieddate.HasValue;

            using (CreateNoLockTransaction())
            {
                if (isValid)
                    iaccs = dbx.ProductItemGroup.Where(ProductItemGroupPredicate.isLastModifiedDateGreater(modifieddate.Value));
                else
                    iaccs = dbx.ProductItemGroup;
                return iaccs.ToList();
            }
        }
        /// <summary>
        /// UTC counterpart of the ProductItemGroup read, again materialised inside the no-lock
        /// scope.
        /// </summary>
        public IList<ProductItemGroup> GetProductItemGroupCollectionByModifiedDateDataSyncUTC(DateTimeOffset? modifieddateutc)
        {
            var dbx = ClientContext;

            IEnumerable<ProductItemGroup> iaccs = null;

            bool isValid = modifieddateutc.HasValue;

            using (CreateNoLockTransaction())
            {
                if (isValid)
                    iaccs = dbx.ProductItemGroup.Where(ProductItemGroupPredicate.isModifieddateGreaterUTC(modifieddateutc.Value));
                else
                    iaccs = dbx.ProductItemGroup;
                return iaccs.ToList();
            }
        }


        #endregion



        #region For Product Registration
        /// <summary>
        /// Takes a DateTimeOffset and uses the UTC predicate, so for the same argument it returns
        /// the same rows as the UTC method below.
        /// </summary>
        public IList<ProductItemsIncludes> GetProductStandarItemCollectionByModifiedDateDataSync(DateTimeOffset? modifieddate)
        {
            var dbx = ClientContext;

            IEnumerable<ProductItemsIncludes> iaccs = null;

            bool isValid = modifieddate.HasValue;

            using (CreateNoLockTransaction())
            {
                if (isValid)
                    iaccs = dbx.ProductItemsIncludes.Where(ProductItemsIncludesPredicate.isModifieddateGreaterUTC(modifieddate.Value));
                else
                    iaccs = dbx.ProductItemsIncludes;
                return iaccs.ToList();
            }
        }
        /// <summary>
        /// Filters ProductItemsIncludes by the UTC modified-date predicate, or returns all rows
        /// when the argument is null.
        /// </summary>
        public IList<ProductItemsIncludes> GetProductStandarItemCollectionByModifiedDateDataSyncUTC(DateTimeOffset? modifieddateutc)
        {
            var dbx = ClientContext;

            IEnumerable<ProductItemsIncludes> iaccs = null;

            bool isValid = modifieddateutc.HasValue;

            using (CreateNoLockTransaction())
            {
                if (isValid)
                    iaccs = dbx.ProductItemsIncludes.Where(ProductItemsIncludesPredicate.isModifieddateGreaterUTC(modifieddateutc.Value));
                else
                    iaccs = dbx.ProductItemsIncludes;
                return iaccs.ToList();
            }
        }


        #endregion


        #region For ProductItem Registration
        /// <summary>
        /// ProductItem read by DateTime; as in the other sync reads, null returns the full table.
        /// </summary>
        public IList<ProductItem> GetProductItemCollectionByModifiedDateDataSync(DateTime? modifieddate)
        {
            var dbx = ClientContext;

            IEnumerable<ProductItem> iaccs = null;

            bool isValid = modifieddate.HasValue;

            using (CreateNoLockTransaction())
            {
                if (isValid)
                    iaccs = dbx.ProductItem.Where(ProductItemPredicate.isLastModifiedDateGreater(modifieddate.Value));
                else
                    iaccs = dbx.ProductItem;
                return iaccs.ToList();
            }
        }

        /// <summary>
        /// UTC counterpart for ProductItem, with the same null rule.
        /// </summary>
        public IList<ProductItem> GetProductItemCollectionByModifiedDateDataSyncUTC(DateTimeOffset? modifieddateutc)
        {
            var dbx = ClientContext;

            IEnumerable<ProductItem> iaccs = null;

            bool isValid = modifieddateutc.HasValue;

            using (CreateNoLockTransaction())
            {
                if (isValid)
                    iaccs = dbx.ProductItem.Where(ProductItemPredicate.isModifieddateGreaterUTC(modifieddateutc.Value));
                else
                    iaccs = dbx.ProductItem;
                return iaccs.ToList();
            }
        }

        #endregion

        #endregion

    }
}
