namespace ValsaVex.Purchasing.Data
{
    /// <summary>
    /// Stored by name in StockMovementAudits.MovementEvent.
    /// </summary>
    public enum StockMovementEvent
    {
        PURCHASE,
        EDIT
    }
}
