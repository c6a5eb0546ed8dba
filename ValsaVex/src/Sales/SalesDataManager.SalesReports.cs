/*
 * Builds sales data for reports and invoice export inside the SalesDataManager data layer. Invoice
 * numbers get a numeric suffix based on how many distinct extracted invoice numbers the sale
 * movement audit rows already hold. The product sales report runs a stored procedure through
 * ADO.NET and turns each returned row into a SalesProductReport, using defaults for database
 * nulls. It then regroups those rows in memory, first by branch and then by product description,
 * into SalesReportInformation objects. The basic sales query reads a view under a no-lock
 * transaction and returns null, not an empty list, when nothing matches or when an error is
 * logged. The audit, denomination and basic-sales queries go through the class's ClientContext,
 * while the report opens its own SqlConnection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using ValsaVex.LogError;
using ValsaVex.Sales.Data;
using ValsaVex.Tool.Helper;
using System.Data;
using ValsaVex.Publicmodels;
using ValsaVex.Publicmodels.PublicModelInformation;
using System.Data.SqlClient;
namespace ValsaVex.Sales
{
    public partial class SalesDataManager :DataManager
    {
        # region Xero Method
        /// <summary>
        /// Returns invoiceNumber unchanged when the filtered audit query finds nothing. Otherwise
        /// it appends an underscore and the count of distinct FIExtractedInvoiceNumber values that
        /// the query found.
        /// </summary>
        public string GetInvoiceNumberForExtractedInvoices(string invoiceNumber)
        {
            var extractedinvoicenumber  = invoiceNumber;
            var invoicecountbyfiextractedinvoicenumber = 0;
            // Both predicates are applied before Distinct, so several audit rows carrying the same
            // extracted number count only once.
            var extractedinvoicenumberlist =
                ClientContext.SaleMovementAudits.Where(SaleMovementAuditsPredicate.IsExtracted()).Where(SaleMovementAuditsPredicate.ExtractedInvoiceNoIsLike(invoiceNumber)).Select(s => s.FIExtractedInvoiceNumber).Distinct().ToList();
    
            // An empty list leaves the count at zero, which skips the suffix step below.
            if (extractedinvoicenumberlist != null && extractedinvoicenumberlist.Count > 0)
            {
                invoicecountbyfiextractedinvoicenumber = extractedinvoicenumberlist.Count;
            }
            else
            {
                invoicecountbyfiextractedinvoicenumber = 0;
            }
            if (invoicecountbyfiextractedinvoicenumber > 0)
            {
                // For example, input "1001" with two distinct matches, such as "1001" and
                // "1001_1", gives "1001_2".
                extractedinvoicenumber = string.Format("{0}_{1}", invoiceNumber, invoicecountbyfiextractedinvoicenumber);
            }
            
            return extractedinvoicenumber;
        }
        #endregion

        #region Apis Required
        /// <summary>
        /// Returns every denomination row, largest Denomination first, with no filtering.
        /// </summary>
        public IList<RefMbReconcile> ListofDenominationForDisplay()
        {
            return ClientContext.RefMbReconciles.OrderByDescending(u => u.Denomination).ToList();
        }

        //Sales Summary Report
        public List<SalesReportInformation> GetProductSalesBySaleDateRange(DateTime requestedstartdate, DateTime requestedenddate,string branchcodelist)
        {
            var cpcontext = ClientContext;
            // Fills a DataSet from the stored procedure and maps its first table to
            // SalesProductReport rows. It then builds one SalesReportInformation per trimmed
            // branch name, each holding one ProductSummary per distinct product description found
            // across the whole result set.
            var dtSaleDateRange = new DataSet();
            // Joining a one-element array returns branchcodelist itself, so the branch string
            // reaches @Branch exactly as the caller passed it.
            var multibranchcodes = String.Join(",", new []{branchcodelist});
           // The procedure runs as a text command with named parameters, and the daily-record flag
           // is fixed at 0 in the command text rather than passed as a parameter.
           var spCommand = "sp_Api_Report_SalesProductDaterange @pStartDate=@pStartDate,@pEndDate=@pEndDate,@Branch=@Branch,@pShowDailyRec =0";
            
            // A fresh CpContext is created only to read its connection string. The query itself
            // runs on a separate SqlConnection, and both are disposed when the using blocks end.
            using (var connection = DbFactory.Instance.CreateClientDataContext<CpContext>())
            {
                using (var sqlCon = new System.Data.SqlClient.SqlConnection(connection.Connection.ConnectionString))
                {
                    using (SqlCommand sqlCom = new System.Data.SqlClient.SqlCommand(spCommand, sqlCon))
                    {
                        // Dates are sent as month-day-year strings with 24-hour hours and minutes,
                        // so seconds are dropped: a time of 14:30:59 is sent as 14:30.
                        sqlCom.Parameters.AddWithValue("@pStartDate", requestedstartdate.ToString("MM-dd-yyyy HH:mm"));
                        sqlCom.Parameters.AddWithValue("@pEndDate", requestedenddate.ToString("MM-dd-yyyy HH:mm"));
                        sqlCom.Parameters.AddWithValue("@Branch", multibranchcodes);
                        var dataAdapter = new SqlDataAdapter(sqlCom);
                        // Fill opens and closes the connection itself, so no explicit Open call is
                        // needed.
                        dataAdapter.Fill(dtSaleDateRange);
                    }
                }
            }
            // Only the first table is read below; any further result sets the procedure returns
            // are ignored.
            var hasRecord = dtSaleDateRange != null && dtSaleDateRange.Tables.Count > 0;
            var salesProductResponse = new List<SalesProductReport>();
           
            if (hasRecord)
            {
                // Each column is read by name. A missing column makes the DataRow indexer throw,
                // and a value whose type differs from the cast below throws InvalidCastException.
                foreach (DataRow row in dtSaleDateRange.Tables[0].Rows)
                {
                  var customername=  row["customername"];
                    var totsaleprice = row["totSalePrice"];
                    var salelocation = row["salelocation"];
                    var saledate = row["saledate"];
                    var invoice = row["invoice"];
                    var saleprice = row["saleprice"];
                    var purchprice = row["purchprice"];
                    var amt_rec = row["amt_rec"];
                    var accdesc = row["accdesc"];
                    var accsale = row["accsale"];
                    var accbarcode = row["accbarcode"];
                    var salestax = row["SalesTax"];
                    var gst = row["GST"];
                    var paytype = row["PayType"];
                    var paytypecount = row["PayTypeCount"];
                    var measuredqty = row["MeasuredQty"];
                    var discount = row["discount"];
                 
                    // Database nulls become empty strings, zero, or a null SaleDate, with two
                    // exceptions: a null accsale counts as an accessory sale, and a null
                    // PayTypeCount becomes 1. Empty strings for BranchName and ProductDescription
                    // mean the Trim calls further down always have a string.
                    salesProductResponse.Add(new SalesProductReport
                    {
                        CustomerName = ((DBNull.Value == customername) ? "" : (string)customername),
                        SalesTotalSalePrice = ((DBNull.Value == totsaleprice) ?decimal.Zero : (decimal)totsaleprice),
                        BranchName = ((DBNull.Value == salelocation) ? "" : (string)salelocation),
                        SaleDate = ((DBNull.Value == saledate) ? (DateTime?)null : (DateTime)saledate),
                        Invoice = ((DBNull.Value == invoice) ? 0 : (int)invoice),
                        SalePrice = ((DBNull.Value == saleprice) ? decimal.Zero : (decimal)saleprice),
                        PurchasePrice = ((DBNull.Value == purchprice) ? decimal.Zero : (decimal)purchprice),
                        AmountReceived = ((DBNull.Value == amt_rec) ? decimal.Zero : (decimal)amt_rec),
                        ProductDescription = ((DBNull.Value == accdesc) ? "" : (string)accdesc),
                        isAccessorySale = ((DBNull.Value == accsale) || (bool)(accsale)),
                        Barcode = ((DBNull.Value == accbarcode) ? "" : (string)accbarcode),
                        SalesTax = ((DBNull.Value == salestax) ? decimal.Zero : (decimal)salestax),
                        GST = ((DBNull.Value == gst) ? decimal.Zero : (decimal)gst),
                        PayType = ((DBNull.Value == paytype) ? "" : (string)paytype),
                        PayTypeCount = ((DBNull.Value == paytypecount) ? 1 : (int)paytypecount),
                        MeasuredQty = ((DBNull.Value == measuredqty) ? decimal.Zero : (decimal)measuredqty),
                        Discount = ((DBNull.Value == discount) ? decimal.Zero : (decimal)discount)                     
                    });
 

                }
 
            }

            var salesReportInformationlist=new List<SalesReportInformation>();
            // With no rows, the grouping is skipped and the method returns an empty list, not
            // null.
            var branchnamelist = salesProductResponse != null && salesProductResponse.Count > 0;
            if(branchnamelist)
            {
                // Produces one entry per branch name, trimmed so it matches the trimmed
                // comparisons below.
                var branchlist = salesProductResponse.GroupBy(u => new { u.BranchName }).Select(groupnbranchlist => new { BranchName = groupnbranchlist.Key.BranchName.Trim() }).ToList();
                foreach (var branch in branchlist)
                {
                    var branchName = branch.BranchName;
                    // ItemCount is the number of rows for this branch across all products.
                    var totalcount = salesProductResponse.Where(u => u.BranchName.Trim() == branchName).Count();
                    var salessalesReportInformation = new SalesReportInformation();
                    salessalesReportInformation.BranchName = branchName;
                    salessalesReportInformation.ItemCount = totalcount;
                    // The description list is built from every row, not just this branch, so every
                    // branch gets the same number of summaries. A product not sold at this branch
                    // ends up with Total 0, TotalSaleValue 0 and an empty item list.
                    var groupbydescriptionlist = salesProductResponse.GroupBy(i => new { i.ProductDescription }).Select(groupdescriptionname => new { DescriptionName = groupdescriptionname.Key.ProductDescription.Trim() }).ToList();
                    salessalesReportInformation.SalesProducSummary = new ProductSummary[groupbydescriptionlist.Count];
                    // Slot 0 is created before the loop because the first description is written
                    // into it without advancing the index. The array has at least one slot because
                    // the row list is non-empty here.
                    salessalesReportInformation.SalesProducSummary[0] = new ProductSummary { Total = 0 };
                    int productlistcount = 0;
                    string previousProductdescription = null;
                    
                    foreach (var description in groupbydescriptionlist)
                    {
                        string descriptionsingle = description.DescriptionName;
                        // A description that differs from the previous one advances the index and
                        // gets a new summary, so descriptions A, B and C fill slots 0, 1 and 2.
                        if (previousProductdescription != null && descriptionsingle != previousProductdescription)
                        {
                            productlistcount++;
                            previousProductdescription = descriptionsingle;
                            salessalesReportInformation.SalesProducSummary[productlistcount] = new ProductSummary { };
                        }

                        if (previousProductdescription == null)
                        {
                            previousProductdescription = descriptionsingle;
                        }

                        // productdescriptionlist, total and totalsaleprice each apply the same
                        // branch and description filter separately over all rows.
                        var productdescriptionlist = salesProductResponse
                                     .Where(b=>b.BranchName.Trim()==branchName)
                                     .Where(b => b.ProductDescription.Trim() == descriptionsingle)
                                     .ToList();
                        var total  = salesProductResponse.Where(b => b.BranchName.Trim() == branchName)
                                     .Where(b => b.ProductDescription.Trim() == descriptionsingle)
                                     .Count();

                        // Sale value weights each price by its measured quantity: rows of 1.5 at
                        // 10 and 2 at 4 give 15 + 8 = 23.
                        var totalsaleprice = salesProductResponse.Where(b => b.BranchName.Trim() == branchName)
                                     .Where(i => i.ProductDescription.Trim() == descriptionsingle).Sum(i => (i.MeasuredQty * i.SalePrice));
                        salessalesReportInformation.SalesProducSummary[productlistcount].Total = total;
                        salessalesReportInformation.SalesProducSummary[productlistcount].TotalSaleValue = totalsaleprice;
                        salessalesReportInformation.SalesProducSummary[productlistcount].ProductDescription = descriptionsingle;
                        salessalesReportInformation.SalesProducSummary[productlistcount].SalesItemProductInformationlist=new List<SalesItemProductInformation>();
                        foreach(var item1 in productdescriptionlist)
                        {
                            
                            // Each matching row is copied into the summary with its invoice number
                            // turned into text and GrossProfit set to 0.
                            salessalesReportInformation.SalesProducSummary[productlistcount].SalesItemProductInformationlist.Add(new SalesItemProductInformation
                                {
                                    CustomerName=item1.CustomerName.ToString(),
                                    Invoice=item1.Invoice.ToString(),
                                    Barcode=item1.Barcode,
                                    BranchName=item1.BranchName,
                                    AmountReceived=item1.AmountReceived,
                                    GST=item1.GST,
                                    isAccessorySale=item1.isAccessorySale,
                                    PayType=item1.PayType,
                                    PayTypeCount=item1.PayTypeCount,
                                    ProductDescription=item1.ProductDescription,
                                    SaleDate=item1.SaleDate,
                                    SalePrice=item1.SalePrice,
                                    PurchasePrice=item1.PurchasePrice,
                                    SalesTax=item1.SalesTax,
                                    MeasuredQty=item1.MeasuredQty,
                                    Discount=item1.Discount,
                                    GrossProfit=0

                                });
                        }
                    }
                    // Added once per branch, after all its description summaries have been filled.
                    salesReportInformationlist.Add(salessalesReportInformation);
                    
                }

            }

            return salesReportInformationlist;
        }


        /// <summary>
        /// Returns view rows whose sale date passes the IsSalesDateGreater predicate against the
        /// start-of-day value derived from saledate, each mapped field for field into
        /// SalesBasicData. Callers get null both when nothing matches and when an exception is
        /// caught and logged.
        /// </summary>
        public List<SalesBasicData> GetBasicSalesDataByDate(DateTime saledate)
        {
            var cpContext = ClientContext;
            var seachdatestartdate = DateTimeDayOfMonthHelper.AddTimeStartOfDate(saledate);
            // The query and mapping run inside the no-lock transaction scope, which is disposed on
            // every return path, including the catch.
            using (CreateNoLockTransaction())
            {
                try
                {
                    // AsEnumerable makes the following Select run in memory on the rows the
                    // predicate returns, so the mapping and casts are not translated to SQL.
                    var salesbasicviewlist = cpContext.SaleBasicView.Where(SalesBasicViewPredicate.IsSalesDateGreater(seachdatestartdate)).AsEnumerable();
                    List<SalesBasicData> result = null;
                    result = salesbasicviewlist.Select(sldata => new SalesBasicData
                       {
                           SaleDate = ((DateTime?)sldata.SaleDate == null) ? null : (DateTime?)sldata.SaleDate,
                           AccBarcode = (string)sldata.AccBarcode,
                           AccDesc = (string)sldata.AccDesc,
                           AccSale = sldata.AccSale,
                           AccSerial = (string)sldata.AccSerial,
                           ActiveDate = sldata.ActiveDate,
                           AddDedAmt1 = sldata.AddDedAmt1,
                           AddDedAmt2 = sldata.AddDedAmt2,
                           AddDedAmt3 = sldata.AddDedAmt3,
                           AddDedDesc1 = (string)sldata.AddDedDesc1,
                           AddDedDesc2 = (string)sldata.AddDedDesc2,
                           AddDedDesc3 = (string)sldata.AddDedDesc3,
                           AddDedRev1 = sldata.AddDedRev1,
                           AddDedRev2 = sldata.AddDedRev2,
                           AddDedRev3 = sldata.AddDedRev3,
                           AMT_REC = sldata.AMT_REC,
                           Bonus1 = sldata.Bonus1,
                           Bonus2 = sldata.Bonus2,
                           Color = (string)sldata.Color,
                           COMMISSION = sldata.COMMISSION,
                           ConnectRef = (string)sldata.ConnectRef,
                           ContractEnds = sldata.ContractEnds,
                           ContractPeriod = sldata.ContractPeriod,
                           GST = sldata.GST,
                           IMEI = (string)sldata.IMEI,
                           Invoice = sldata.Invoice,
                           ListedPrice = sldata.ListedPrice,
                           MOB = (string)sldata.MOB,
                           Notes = (string)sldata.Notes,
                           PAIDDATE = sldata.PAIDDATE,
                           PhoneType = (string)sldata.PhoneType,
                           PlanCat = (string)sldata.PlanCat,
                           PlanType = (string)sldata.PlanType,
                           ProdRfndStkId = sldata.ProdRfndStkId,
                           PurchPrice = sldata.PurchPrice,
                           REBATE = sldata.REBATE,
                           REPCOMMAMT = sldata.REPCOMMAMT,
                           RepPayAmt = sldata.RepPayAmt,
                           RfndInvoice = sldata.RfndInvoice,
                           SalePrice = sldata.SalePrice,
                           SalesTax = sldata.SalesTax,
                           SIM = (string)sldata.SIM
                       }).ToList<SalesBasicData>(); 
                    // An empty result returns null rather than an empty list.
                    if (result.Count > 0)
                    {
                        return result;
                      
                    }

                    return null;  
                }
                catch (Exception ex)
                {
                    // The log entry records the source label, the database name of ClientContext,
                    // the exception message, and the method name taken from the first stack frame,
                    // which here is this method.
                    errorlogdatamanager = new ErrorLogDataManager("Api-report", ClientContext.Connection.Database, ex.Message, new StackTrace().GetFrame(0).GetMethod().Name);
                    // After logging, the exception is swallowed and null is returned to the
                    // caller.
                    errorlogdatamanager.AddError();
                    return null;
                }
            }
        }
        #endregion
    }
}
