namespace ValsaVex.PaymentMaintenance.PxPay
{
    /// <summary>
    /// PxPay TxnType values, sent and read back by name.
    /// </summary>
    public enum TransactionType
    {
        Purchase,
        Auth,
        Complete,
        Refund,
        Validate
    }
}
