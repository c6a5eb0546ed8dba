namespace ValsaVex.Internal.Sales.Entity
{
    /// <summary>
    /// Stored as 0 for Text and 1 for Banner (see AdvertTypeExtensions).
    /// </summary>
    public enum AdvertType
    {
        Text,
        Banner
    }
}
