using ValsaVex.Db;
using ValsaVex.Sales.Data;

namespace ValsaVex
{
    /// <summary>
    /// This enum is the status of extract (journal creation in accounting software)
    /// </summary>
    public enum ExtractStatus
    {
        /// <summary>
        /// At this stage, the entity is new. 
        /// This is also the default initial status.
        /// </summary>
        Awaiting = -1,
        /// <summary>
        /// At this stage, the journal has been extracted.
        /// </summary>
        Extracted = 0,
        /// <summary>
        /// At this stage, this entity is not supposed to be extracted.
        /// It is used for accounting only and should not be re-used in POS.
        /// </summary>
        OnHold = 1,
        /// <summary>
        /// This status is a combination of the above and is only used for retrieval only.
        /// </summary>
        All = 99,
        /// <summary>
        /// This is a special status value to indicate a legacy extracted entity.
        /// </summary>
        ExtractedLegacy = -2,
        /// <summary>
        /// This is new status to indicate the sales has been extracted and journaled.
        /// </summary>
        Journaled = -3,
        /// <summary>
        /// The original of an edited purchase that can no longer be extracted as it stands; its
        /// edit adjustments are extracted instead.
        /// </summary>
        CANNOT_EXTRACT = -4
    }
}
