namespace ValsaVex.Sales.Entity
{
    /// <summary>
    /// Status of an invoice sub-line as sent by the caller. SalesSublineEntity.ItemStatus holds the
    /// member's name as text, e.g. "Delete" marks the sub-line for removal.
    /// </summary>
    public enum SalesSubLineStatus
    {
        Delete
    }
}
