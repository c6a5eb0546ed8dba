namespace ValsaVex.Web
{
    /// <summary>
    /// Keeps the hit count of the items that HitTracker links to.
    /// </summary>
    public interface IHitCustodian
    {
        string IncrementHitCounter(string id, string ip);
    }
}
