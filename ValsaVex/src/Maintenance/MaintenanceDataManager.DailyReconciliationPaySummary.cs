/*
 * Builds a per-payment-type summary of one till's sale payments at a branch under a reconciliation
 * master record, paired with any reconciliation pay detail already stored for that type. A single
 * LINQ query joins, groups and sums the payments, and the result rows are then copied into
 * DailyReconciliationPayDetails objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Data.Linq;
using ValsaVex.Db;
using ValsaVex.Maintenance.Data;
using System.Data.OleDb;
using System.Web.Configuration;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using ValsaVex.Publicmodels.PublicModelInformation;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {

        /// <summary>
        /// Returns null rather than an empty list when no sale payment matches the branch, till and
        /// master code.
        /// </summary>
        private IList<DailyReconciliationPayDetails> GetDailyreconciliationPaySummary(int mastercode, string branchname, int tillid)
        {
            var dbx = ClientContext;

            // The DefaultIfEmpty makes this a left join, so payment types with no stored detail
            // row for this master code still appear. If two detail rows match one type, each sale
            // payment pairs with both and each detail gets its own summed group.
            var list = (from salepay in dbx.SalePays
                        from recpaydetails in dbx.DailyReconciliationPayDetails.Where(i => i.PaymentType == salepay.PayType).Where(o => o.MasterCode == mastercode).DefaultIfEmpty()
                        where salepay.SaleLocation == branchname && salepay.TillId == tillid && salepay.ReconcileMasterRecord == mastercode
                        group new { salepay, recpaydetails } by new
                        {
                            salepay.PayType,
                            ReconciledDate = salepay.ReconciledDate.HasValue ? salepay.ReconciledDate.Value : DateTime.Now,
                            Code = (recpaydetails.Code == null) ? 0 : recpaydetails.Code,
                            PaymentAmount = (recpaydetails.PaymentAmount == null) ? 0.00 : recpaydetails.PaymentAmount,
                            ManualPayAmount = (recpaydetails.ManualPaymentAmount == null) ? 0.00 : recpaydetails.ManualPaymentAmount
                        } into groupresult
                        select new
                        {
                            ReconciliationDate = groupresult.Key.ReconciledDate,
                            ReconciliationPayDetailCode = groupresult.Key.Code,
                            PaymentType = groupresult.Key.PayType,
                            PayAmount = groupresult.Sum(h => h.salepay.PayAmt),
                            ManualPayAmount = (groupresult.Key.ManualPayAmount == null) ? 0.00 : groupresult.Key.ManualPayAmount,
                            IsCashPayment = (dbx.PayType.Where(m => m.PayType == groupresult.Key.PayType && m.CreditCardGroup == true).Count() > 0 ? 1 : 0)
                        }).ToList();

            bool isvalid = list != null && list.Count > 0;

            var recondailypaySummary = new List<DailyReconciliationPayDetails>();

            if (isvalid)
            {
                foreach (var LI in list)
                {
                    recondailypaySummary.Add(new DailyReconciliationPayDetails
                    {
                        ReconcileDate = LI.ReconciliationDate,
                        ReconConcilePayDetailCode = LI.ReconciliationPayDetailCode,
                        PayType = LI.PaymentType,
                        PayAmount = LI.PayAmount,
                        ManualPayAmount = (decimal)LI.ManualPayAmount,
                        IsCash=LI.IsCashPayment
                    });
                }

            }
            if (recondailypaySummary == null || recondailypaySummary.Count <= 0)
            {
                return null;
            }

            return recondailypaySummary;
        }


    }
}
