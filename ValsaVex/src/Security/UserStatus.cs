namespace ValsaVex.Security
{
    /// <summary>
    /// Outcome of verifying a user or company at login.
    /// </summary>
    public enum UserStatus
    {
        None,
        Verified,
        SystemDenied,
        IpRestriction,
        LicensesRunOut,
        OutstandingPayment
    }
}
