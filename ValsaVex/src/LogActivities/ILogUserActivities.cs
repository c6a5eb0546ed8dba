/*
 * Defines how user activity is written. There is a single entry built from an action, a screen,
 * free-text details and reason, and a user name. There is also a batch of already built entries.
 * Finally there are delete summaries, where each overload pairs what was removed with a
 * DeleteTableLogAction value.
 */
using System.Collections.Generic;
using ValsaVex.Maintenance.Data;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security;
using ValsaVex.Data;
using ValsaVex.Tool.GlobalEnumeration;

namespace ValsaVex.LogActivities
{
    /// <summary>
    /// What LogDataManager writes to the activity log and the delete summaries.
    /// </summary>
    public interface ILogUserActivities
    {
        /// <summary>
        /// screenname is a ScreenType value rather than text; details and reason are free text.
        /// </summary>
        void LogEntry(LogAction action, GlobalEnumerationSettings.ScreenType screenname, string details, string reason, string username);

        void LogEntryListAdd(List<UserLogActivity> userlogactivitylist);

        /// <summary>
        /// The only delete overload that takes a number instead of a list of removed rows.
        /// </summary>
        void LogDeleteSummary(int recordnumber, GlobalEnumerationSettings.DeleteTableLogAction tableNameType);

        void LogDeleteSummary(List<ProductPropertyCategoryList> productpropertycategorylist, GlobalEnumerationSettings.DeleteTableLogAction deleteaction);

        void LogDeleteSummary(List<ProductPropertySubAllocation> productpropertysuballocationlist, GlobalEnumerationSettings.DeleteTableLogAction objecttype);

        void LogDeleteSummary(List<SalesRepList> salesreplist, GlobalEnumerationSettings.DeleteTableLogAction objecttype);

        void LogDeleteSummary(List<ProductComboAllocation> productcomboallocation, GlobalEnumerationSettings.DeleteTableLogAction deletedtableaction);

        void LogDeleteSummary(List<ProductBarcodeAllocation> productbarcodeallocation, GlobalEnumerationSettings.DeleteTableLogAction productBarcodeAllocation);

        void LogDeleteSummary(List<ProductPropertyCombo> productPropertyCombolist, GlobalEnumerationSettings.DeleteTableLogAction productPropertyCombo);
    }
}
