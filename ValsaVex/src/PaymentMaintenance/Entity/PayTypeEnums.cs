namespace ValsaVex.PaymentMaintenance.Entity
{
    /// <summary>
    /// Stored by name in PayTypes.SurchargeType.
    /// </summary>
    public enum SurchargeType
    {
        FlatRate,
        Percentage
    }

    /// <summary>
    /// Stored by name in PayTypes.Eftpos.
    /// </summary>
    public enum EFTPOSType
    {
        None,
        Integrated
    }

    /// <summary>
    /// Derived on load by PaymentMaintenanceManager from a pay type's rates and flags.
    /// </summary>
    public enum PayTypeGroup
    {
        Cash,
        EFTPOS,
        OnAccount,
        ZeroValue,
        CountOfRates
    }
}
