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
