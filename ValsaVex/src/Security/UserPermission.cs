namespace ValsaVex.Security
{
    /// <summary>
    /// Permissions checked by PermissionManager; ToKeyValuePair maps each to its access page and value.
    /// </summary>
    public enum UserPermission
    {
        DefaultProductSearchToSearchInStock,
        DefaultInvoiceFinancialExtractionStatusToHold,
        DenyModificationOfExtractedSale,
        HideDefaultOutrightSale,
        DenyDeletingRefundedItems,
        AllowPhoneToBeSoldIfNotInStock,
        AllowUserToCreateBackorders,
        DenyDiscountBelowMinimumRrp,
        ShowMinimumRrpWhenApplicable,
        EnforceImeiOnPhoneSale,
        LockScreenAfterAMinuteIdle,
        PhoneSaleMobileNumberIsMandatory,
        ValidateMobilePhoneNumber,
        EnforceContractEndDateOnPhoneSale,
        CommDueReadOnlyOnContractEndDateOnPhoneSale,
        RefundNeedApprovalOnSale,
        FormatDocketReceiptByTransaction,
        AllowBatchPlanSale,
        SearchOrEditParkedSalesOnly,
        AllowToAccessOnlyCurrentDaySales,
        AbilityToViewPhonePurchasePrice,
        AbilityToViewProductPurchasePrice,
        AllowToLogoutUsers,
        AbilityToViewCompanyDetails,
        MaintainEmployee,
        EditOldSaleFromDifferentBranch,
        AccessOnlyCurrentDaySales,
        HideMenu,
        BumpScreenSearchAll
    }
}
