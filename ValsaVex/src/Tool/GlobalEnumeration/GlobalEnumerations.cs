namespace ValsaVex.Tool.GlobalEnumeration
{
    /// <summary>
    /// Hash used by HashValueHelper; anything but SHA384 and SHA512 hashes with MD5.
    /// </summary>
    public enum HashAlgorithm
    {
        MD5,
        SHA384,
        SHA512
    }

    /// <summary>
    /// Outcome of an app user's password reset request.
    /// </summary>
    public enum IOSUserPasswordOperation
    {
        OperationSuccessfull,
        UserNotFound,
        UserRequestTokenGenerationFailed,
        MailError
    }

    public enum SupplierType
    {
        Trade,
        Shipping,
        Repairer
    }

    public enum SalesPerformanceArea
    {
        Branch,
        SalesRep,
        Product,
        Phone,
        Plan
    }

    /// <summary>
    /// Areas of data that POS devices sync; the member name is the area's name in the sync monitor.
    /// </summary>
    public enum DataSyncOperationFlagCollection
    {
        BranchListSync,
        ComboProductSync,
        CustomerList,
        PaymentTypeListSync,
        PrintCategorySync,
        PrintConfigurationSync,
        PrintSubCategorySync,
        ProductBarcodeAllocationSync,
        ProductCatalogueSync,
        ProductCategoryZeroLatest,
        ProductItemGroupItemSync,
        ProductItemGroupSync,
        ProductItemStandardSync,
        ProductItemSync,
        ProductPropertyCatAllocationSync,
        ProductPropertyListSync,
        ProductgGroupList,
        ResourceHeaderSync,
        ResourceItemListSync,
        SupplierLatest
    }
}
