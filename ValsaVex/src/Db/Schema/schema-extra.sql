-- =============================================================================================
-- Loyalty rewards (CardFile): dbo.usp_cp_Sale_Loyalty_Update
-- Called by CpContext.UpdateCustomerLoyalty from CustomerRelationManager.UpdateLoyaltyReward for
-- a sale of a rewarding product. Adds the sale to the customer's reward rows for the product
-- group in SaleCustRwd (the rows Customers.Parse reads into CustomerLoyalty):
--   RwdType 'qty': quantity bought of the group, += @Qty
--   RwdType 'pts': amount spent on the group,    += @Qty * @SalePrice (SalePrice is per unit)
-- A missing row is created. Returns 0 when recorded, 1 when the customer is unknown or has no
-- reward id, 2 when no product group is given.
-- =============================================================================================
CREATE PROCEDURE dbo.usp_cp_Sale_Loyalty_Update
    @CustCode int,
    @Prod_Group nvarchar(50),
    @Qty decimal(18, 2),
    @SalePrice decimal(18, 2)
AS
BEGIN
    SET NOCOUNT ON;

    DECLARE @CustRwdID nvarchar(20);
    DECLARE @Points decimal(18, 2);

    SELECT @CustRwdID = CustRwdId FROM dbo.Customer WHERE Code = @CustCode;
    IF @CustRwdID IS NULL OR @CustRwdID = N''
        RETURN 1;
    IF @Prod_Group IS NULL OR @Prod_Group = N''
        RETURN 2;

    SET @Qty = ISNULL(@Qty, 0);
    SET @Points = @Qty * ISNULL(@SalePrice, 0);

    UPDATE dbo.SaleCustRwd
       SET RwdValue = RwdValue + @Qty
     WHERE CustID = @CustCode AND CustRwdID = @CustRwdID AND Prod_Group = @Prod_Group AND RwdType = 'qty';
    IF @@ROWCOUNT = 0
        INSERT INTO dbo.SaleCustRwd (CustID, CustRwdID, Prod_Group, RwdValue, RwdType)
        VALUES (@CustCode, @CustRwdID, @Prod_Group, @Qty, 'qty');

    UPDATE dbo.SaleCustRwd
       SET RwdValue = RwdValue + @Points
     WHERE CustID = @CustCode AND CustRwdID = @CustRwdID AND Prod_Group = @Prod_Group AND RwdType = 'pts';
    IF @@ROWCOUNT = 0
        INSERT INTO dbo.SaleCustRwd (CustID, CustRwdID, Prod_Group, RwdValue, RwdType)
        VALUES (@CustCode, @CustRwdID, @Prod_Group, @Points, 'pts');

    RETURN 0;
END
GO
-- ===================== end of dbo.usp_cp_Sale_Loyalty_Update =================================
-- =============================================================================================
-- Reporting views (Sales): the read models the library maps to views, over SaleDetails (one row a
-- sale line) and its SaleControl header. DbSetup makes a table for every mapped entity first, so
-- that table is dropped before the view is made.
--   Reporting.Sale (Sales.Data.SaleView): SalesDataManager.GetSalesPerformanceBySearchCriteria.
--     Line columns as stored, header SaleLocation/SaleDate/SalesRep, and per line:
--     isRefund        1 when the line refunds another line (RfndCode set), else 0
--     Qty             MeasuredQty as int
--     TotalCarrierRevenueWithTax      REBATE + COMMISSION + Bonus1 + Bonus2 + RevCarTaxAmnt
--     TotAddDedCarrierRevenueWithTax  sum of AddDedAmt1..3 marked carrier revenue (AddDedRevN = 1)
--     TotAddedAmtNonRevenue           sum of AddDedAmt1..3 not marked so (charged to the customer)
--     TotTax                          GST + RevCarTaxAmnt
--     SalePrice_withAddDed            SalePrice + TotAddedAmtNonRevenue
--     totRepsCom      REPCOMMAMT (float)
--     GrossProfit     SalePrice_withAddDed + both carrier revenues - TotTax - PurchPrice - REPCOMMAMT (float)
--   [Reporting].[Salesbasicview] (Sales.Data.SalesBasicView): SalesDataManager.GetBasicSalesDataByDate.
--     Invoice as text; PAIDDATE, ActiveDate, ContractEnds as yyyymmdd text (varchar(8)).
-- =============================================================================================
IF OBJECT_ID('Reporting.Sale', 'U') IS NOT NULL DROP TABLE Reporting.Sale;
GO
CREATE VIEW Reporting.Sale
AS
SELECT CASE WHEN ISNULL(d.RfndCode, 0) <> 0 THEN 1 ELSE 0 END AS isRefund,
       CONVERT(int, d.MeasuredQty) AS Qty,
       c.SaleLocation, c.SALEDATE AS SaleDate, c.SALESREP AS SalesRep,
       d.PHONETYPE, d.PLANTYPE, d.REPCOMMAMT, d.PAIDDATE, d.PurchDate, d.PurchPrice, d.Discount, d.SalePrice,
       d.GSTlodge, d.ActiveDate, d.Bonus1ReceiveDate, d.Bonus2ReceiveDate, d.ContractEnds, d.ServiceDisconnect,
       d.AddDedDate1, d.AddDedDate2, d.AddDedDate3, d.AccDesc, d.ToRepDate,
       d.AddDedDate1Exp, d.AddDedDate2Exp, d.AddDedDate3Exp, d.PhSentDt, d.PhRecDt, d.BatchDt,
       d.ContractSentDt, d.ContractRecDt, d.ContractDt, d.RevCarTaxAmnt, d.PickupDate, d.PrevContractEnds,
       d.REBATE + d.COMMISSION + d.Bonus1 + d.Bonus2 + d.RevCarTaxAmnt AS TotalCarrierRevenueWithTax,
       CASE WHEN d.AddDedRev1 = 1 THEN d.AddDedAmt1 ELSE 0 END + CASE WHEN d.AddDedRev2 = 1 THEN d.AddDedAmt2 ELSE 0 END
           + CASE WHEN d.AddDedRev3 = 1 THEN d.AddDedAmt3 ELSE 0 END AS TotAddDedCarrierRevenueWithTax,
       CASE WHEN d.AddDedRev1 = 1 THEN 0 ELSE d.AddDedAmt1 END + CASE WHEN d.AddDedRev2 = 1 THEN 0 ELSE d.AddDedAmt2 END
           + CASE WHEN d.AddDedRev3 = 1 THEN 0 ELSE d.AddDedAmt3 END AS TotAddedAmtNonRevenue,
       d.GST + d.RevCarTaxAmnt AS TotTax,
       d.SalePrice + CASE WHEN d.AddDedRev1 = 1 THEN 0 ELSE d.AddDedAmt1 END + CASE WHEN d.AddDedRev2 = 1 THEN 0 ELSE d.AddDedAmt2 END
           + CASE WHEN d.AddDedRev3 = 1 THEN 0 ELSE d.AddDedAmt3 END AS SalePrice_withAddDed,
       CONVERT(float, d.REPCOMMAMT) AS totRepsCom,
       CONVERT(float, d.SalePrice + d.AddDedAmt1 + d.AddDedAmt2 + d.AddDedAmt3
           + d.REBATE + d.COMMISSION + d.Bonus1 + d.Bonus2 + d.RevCarTaxAmnt
           - d.GST - d.RevCarTaxAmnt - d.PurchPrice - d.REPCOMMAMT) AS GrossProfit
  FROM dbo.SaleDetails AS d
  INNER JOIN dbo.SaleControl AS c ON c.Invoice = d.Invoice;
GO
IF OBJECT_ID('Reporting.Salesbasicview', 'U') IS NOT NULL DROP TABLE Reporting.Salesbasicview;
GO
CREATE VIEW Reporting.Salesbasicview
AS
SELECT CONVERT(varchar(max), d.Invoice) AS Invoice, d.GST, d.SalesTax, d.SalePrice, d.PLANTYPE AS PlanType,
       d.ContractPeriod, d.ConnectRef, d.AccSerial, d.MOB, d.Notes, d.COMMISSION, d.REBATE, ISNULL(d.PlanCat, '') AS PlanCat,
       CONVERT(varchar(8), d.PAIDDATE, 112) AS PAIDDATE, d.Bonus1, d.Bonus2,
       CONVERT(varchar(8), d.ActiveDate, 112) AS ActiveDate, CONVERT(varchar(8), d.ContractEnds, 112) AS ContractEnds,
       d.ProdRfndStkId, d.RfndInvoice, d.ListedPrice, d.AMT_REC, d.PurchPrice, d.REPCOMMAMT, d.RepPayAmt, d.AccDesc,
       d.PHONETYPE AS PhoneType, d.Color, d.AccBarcode, d.IMEI, d.SIM, d.AccSale,
       d.AddDedAmt1, d.AddDedDesc1, d.AddDedRev1, d.AddDedAmt2, d.AddDedDesc2, d.AddDedRev2,
       d.AddDedAmt3, d.AddDedDesc3, d.AddDedRev3, c.SALEDATE AS SaleDate
  FROM dbo.SaleDetails AS d
  INNER JOIN dbo.SaleControl AS c ON c.Invoice = d.Invoice;
GO
-- ===================== end of the Reporting views ============================================
-- =============================================================================================
-- Daily till reconciliation: dbo.usp_cp_DailyRec_CreateLoad
-- Called by MaintenanceDataManager.DailyReconciliationLoad (CommandType.StoredProcedure, every
-- argument as text): opens the reconciliation of a branch's till for a day and loads it, as
-- DailyReconciliationUpdateReconciliationCollection does through LINQ:
--   * the reconciliation (MBReconcileControl) of @Branch, @TillId and the day of @txtDate is used,
--     or else made (Shift = @Shift, CreatedBy = @CreatedBy cut to the column's 8 characters);
--   * the day's sales of that till not yet reconciled (midnight to 23:59, RecMasterCode 0) are tied
--     to it with their lines and payments (payments get RecDate = the day);
--   * a pay line (MBReconcilePayDets) is added for each pay type of its payments that has none.
-- Six result sets, in the order the caller reads them:
--   1 cash lines: Code, Denomination, CashPrev, CashOpen, CashClose, CashBank, CashBal, MasterCode
--   2 pay lines: RecDate, DetCode, PayType, PayAmt (the till's payments of that type), ManPayAmt,
--     IsCash (1 when the pay type is in the credit card group, as the LINQ summary has it)
--   3 header: Code, Branch, RecDate, Employees, ShiftTimes, Shift, Till, Slip, ePay, Bag, Notes,
--     Signed, Banked, How, ShiftStatus, CreatedBy
--   4 TotSalePrice: sales (InvStatus 2) of the reconciliation at the branch's till
--   5 totSalePrice, totPayAmt: sales (InvStatus 2) of the reconciliation at the branch
--   6 IsCreate: 1 when this call made the reconciliation
-- =============================================================================================
CREATE PROCEDURE dbo.usp_cp_DailyRec_CreateLoad
    @txtDate nvarchar(50),
    @Branch nvarchar(50),
    @Shift nvarchar(10),
    @CreatedBy nvarchar(50),
    @TillId nvarchar(10)
AS
BEGIN
    SET NOCOUNT ON;

    DECLARE @RecDate datetime;
    DECLARE @Till smallint;
    DECLARE @Code int;
    DECLARE @IsCreate bit;

    SET @RecDate = CONVERT(date, @txtDate);
    SET @Till = CONVERT(smallint, @TillId);
    SET @IsCreate = 0;

    SELECT @Code = MIN(Code) FROM dbo.MBReconcileControl
     WHERE Branch = @Branch AND Till = @Till AND RecDate >= @RecDate AND RecDate < DATEADD(day, 1, @RecDate);
    IF @Code IS NULL
    BEGIN
        INSERT INTO dbo.MBReconcileControl (Branch, RecDate, Till, Shift, CreatedBy, Createddate, LastUpdated)
        VALUES (@Branch, @RecDate, @Till, CASE WHEN @Shift = N'' THEN NULL ELSE CONVERT(smallint, @Shift) END, LEFT(@CreatedBy, 8), GETDATE(), GETDATE());
        SET @Code = SCOPE_IDENTITY();
        SET @IsCreate = 1;
    END

    UPDATE dbo.SaleControl SET RecMasterCode = @Code, LastUpdated = GETDATE()
     WHERE SaleLocation = @Branch AND Tillid = @Till AND RecMasterCode = 0
       AND SALEDATE >= @RecDate AND SALEDATE <= DATEADD(minute, 1439, @RecDate);
    UPDATE dbo.SaleDetails SET RecMasterCode = @Code, LastUpdated = GETDATE()
     WHERE RecMasterCode = 0 AND Invoice IN (SELECT Invoice FROM dbo.SaleControl WHERE RecMasterCode = @Code);
    UPDATE dbo.SalePay SET RecMasterCode = @Code, RecDate = @RecDate, LastUpdated = GETDATE()
     WHERE RecMasterCode = 0 AND Invoice IN (SELECT Invoice FROM dbo.SaleControl WHERE RecMasterCode = @Code);

    INSERT INTO dbo.MBReconcilePayDets (PayType, PayAmt, RecDate, MasterCode, ManualPaymentAmount)
    SELECT p.PayType, SUM(p.PayAmt), @RecDate, @Code, 0
      FROM dbo.SalePay AS p
     WHERE p.SaleLocation = @Branch AND p.TillId = @Till AND p.RecMasterCode = @Code
       AND NOT EXISTS (SELECT 1 FROM dbo.MBReconcilePayDets AS x WHERE x.MasterCode = @Code AND x.PayType = p.PayType)
     GROUP BY p.PayType;

    SELECT Code, Denomination, CashPrev, CashOpen, CashClose, CashBank, CashBal, MasterCode
      FROM dbo.MBReconcileDetails WHERE MasterCode = @Code ORDER BY Code;

    SELECT ISNULL(d.RecDate, @RecDate) AS RecDate, d.Code AS DetCode, d.PayType,
           CONVERT(decimal(19, 2), ISNULL((SELECT SUM(p.PayAmt) FROM dbo.SalePay AS p
                WHERE p.SaleLocation = @Branch AND p.TillId = @Till AND p.RecMasterCode = @Code AND p.PayType = d.PayType), 0)) AS PayAmt,
           CONVERT(decimal(19, 2), d.ManualPaymentAmount) AS ManPayAmt,
           CASE WHEN EXISTS (SELECT 1 FROM dbo.PayType AS t WHERE t.PayType = d.PayType AND t.CreditCardGroup = 1) THEN 1 ELSE 0 END AS IsCash
      FROM dbo.MBReconcilePayDets AS d WHERE d.MasterCode = @Code ORDER BY d.Code;

    SELECT Code, Branch, RecDate, Employees, ShiftTimes, ISNULL(Shift, 0) AS Shift, ISNULL(Till, 0) AS Till, Slip, ePay, Bag,
           Notes, Signed, Banked, How, ShiftStatus, CreatedBy
      FROM dbo.MBReconcileControl WHERE Code = @Code;

    SELECT ISNULL(SUM(totSalePrice), 0) AS TotSalePrice
      FROM dbo.SaleControl WHERE InvStatus = 2 AND SaleLocation = @Branch AND Tillid = @Till AND RecMasterCode = @Code;

    SELECT ISNULL(SUM(totSalePrice), 0) AS totSalePrice, ISNULL(SUM(totPayAmt), 0) AS totPayAmt
      FROM dbo.SaleControl WHERE InvStatus = 2 AND SaleLocation = @Branch AND RecMasterCode = @Code;

    SELECT @IsCreate AS IsCreate;
END
GO
-- ===================== end of dbo.usp_cp_DailyRec_CreateLoad =================================
-- =============================================================================================
-- Product sales report: dbo.sp_Api_Report_SalesProductDaterange
-- Called by SalesDataManager.GetProductSalesBySaleDateRange as
--   sp_Api_Report_SalesProductDaterange @pStartDate=..., @pEndDate=..., @Branch=..., @pShowDailyRec=0
-- with both dates as 'MM-dd-yyyy HH:mm' text and @Branch a comma-separated list of branch codes
-- (SaleControl.BranchCode; empty = every branch). One row a sale line of the completed sales
-- (InvStatus 2) dated from @pStartDate to @pEndDate, both included; @pShowDailyRec = 1 keeps only
-- the lines of sales tied to a daily reconciliation. Columns as the caller reads them:
--   customername (customer's NAME SURNAME), totSalePrice, salelocation, saledate, invoice, the line's
--   saleprice, purchprice, amt_rec, accdesc, accsale, accbarcode, SalesTax, GST, MeasuredQty,
--   discount, and the sale's payments: PayType (the first by name) and PayTypeCount (how many
--   distinct pay types paid it).
-- =============================================================================================
CREATE PROCEDURE dbo.sp_Api_Report_SalesProductDaterange
    @pStartDate datetime,
    @pEndDate datetime,
    @Branch nvarchar(max),
    @pShowDailyRec bit = 0
AS
BEGIN
    SET NOCOUNT ON;

    SELECT LTRIM(RTRIM(ISNULL(cu.NAME, N'') + N' ' + ISNULL(cu.SURNAME, N''))) AS customername,
           c.totSalePrice, c.SaleLocation AS salelocation, c.SALEDATE AS saledate, c.Invoice AS invoice,
           d.SalePrice AS saleprice, d.PurchPrice AS purchprice, d.AMT_REC AS amt_rec, d.AccDesc AS accdesc,
           d.AccSale AS accsale, d.AccBarcode AS accbarcode, d.SalesTax, d.GST,
           (SELECT MIN(p.PayType) FROM dbo.SalePay AS p WHERE p.Invoice = c.Invoice) AS PayType,
           (SELECT COUNT(DISTINCT p.PayType) FROM dbo.SalePay AS p WHERE p.Invoice = c.Invoice) AS PayTypeCount,
           d.MeasuredQty, d.Discount AS discount
      FROM dbo.SaleControl AS c
     INNER JOIN dbo.SaleDetails AS d ON d.Invoice = c.Invoice
      LEFT JOIN dbo.Customer AS cu ON cu.Code = c.CustomerID
     WHERE c.InvStatus = 2
       AND c.SALEDATE >= @pStartDate AND c.SALEDATE <= @pEndDate
       AND (ISNULL(@Branch, N'') = N'' OR N',' + REPLACE(@Branch, N' ', N'') + N',' LIKE N'%,' + CONVERT(nvarchar(10), c.BranchCode) + N',%')
       AND (ISNULL(@pShowDailyRec, 0) = 0 OR c.RecMasterCode <> 0)
     ORDER BY c.SaleLocation, d.AccDesc, c.Invoice, d.Code;
END
GO
-- ===================== end of dbo.sp_Api_Report_SalesProductDaterange ========================
-- =============================================================================================
-- Advertisement.CreateDate is IsDbGenerated in Internal.Sales.Data.Advertisement (the Id too, whose
-- mapped type gives it DEFAULT NEWID()): a LINQ insert of an ad leaves it to the database.
-- =============================================================================================
ALTER TABLE dbo.Advertisement ADD CONSTRAINT DF_Advertisement_CreateDate DEFAULT (getdate()) FOR CreateDate;
GO

-- =============================================================================================
-- StocksShot: the stock snapshot table. No entity maps it; CustomerRelationManager's supplier
-- rename updates its SupplierId as it does the Stock table's.
-- =============================================================================================
CREATE TABLE dbo.StocksShot (StockId int NOT NULL IDENTITY PRIMARY KEY, SupplierId nvarchar(50) NULL);
GO
