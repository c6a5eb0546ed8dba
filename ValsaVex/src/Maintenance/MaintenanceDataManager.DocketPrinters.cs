/*
 * Creates, reads, edits and deletes docket printer configuration records along with their category
 * and sub-category rows, and writes an activity log entry for each change. Delete also writes
 * summary rows. Each write method runs inside a TransactionScope and calls SubmitChanges after
 * every step, so later steps can read IDs produced by earlier inserts. Nothing is committed until
 * Complete is reached; a caught exception leaves the scope without Complete and the method returns
 * 0, false or null. Child rows point to their configuration through a string ConfigurationID, and
 * sub-categories also point to their category through a string CategoryID. The read path loads the
 * header, then categories by configuration ID, then sub-categories for each category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using ValsaVex.Maintenance.Data;
using ValsaVex.Db;
using ValsaVex.Maintenance.Entity;
using ValsaVex.Security;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.LogActivities;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Inventory.Data;
using ValsaVex.Inventory.Entity;

namespace ValsaVex.Maintenance
{
    /// <summary>
    /// DataManager responsible for maintenance module
    /// </summary>
    public partial class MaintenanceDataManager : DataManager
    {
        #region Docket Print (Configuration)
        /// <summary>
        /// Create a new docket printing configuration and its sub category configuration and log the configuration
        /// </summary>
        /// <param name="printconfigurationcollection"></param>
        /// <returns>Returns the new record ID otherwise 0</returns>
        public int CreateDocketPrinterConfigurationCollection(PublicModelInformation.DocketPrintingConfigurationCollection printconfigurationcollection)
        {
            // MainConfigurationID stays 0 until the header insert has been submitted, so every
            // failure path reports 0 to the caller.
            var context = ClientContext;
            int MainConfigurationID = 0;

            // All inserts below share this scope. The header, category and sub-category rows and
            // their log rows become permanent together, and only if Complete is reached; otherwise
            // they are rolled back together.
            using (var scope = new TransactionScope())
            {
                var cPrintconfigurationcollection = printconfigurationcollection;

                // Only the header fields copied below are taken from the incoming entity. Its ID
                // and dates are replaced, with both local and UTC timestamps set from the current
                // clock.
                Entity.DocketPrinterConfiguration cPrintconfiguration = printconfigurationcollection.DocketPrinterConfiguration;

                try
                {
                    var dbItem = new Data.DocketPrinterConfiguration
                                     {
                                         ID = 0,
                                         BranchCode = cPrintconfiguration.BranchCode,
                                         BranchName = cPrintconfiguration.BranchName,
                                         CreatedDate = DateTime.Now,
                                         IsCashDrawerOpen = cPrintconfiguration.IsCashDrawerOpen,
                                         LastUpdated = DateTime.Now,
                                         ModifiedDateUTC = DateTime.UtcNow,
                                         PrinterIdentification = cPrintconfiguration.PrinterIdentification,
                                         PrinterName = cPrintconfiguration.PrinterName,
                                     };

                    // The header is submitted on its own first because its generated ID is needed
                    // for the log entry and as the ConfigurationID of every child row.
                    context.DocketPrinterConfiguration.InsertOnSubmit(dbItem);

                     context.SubmitChanges();

                    //Log configuration activity
                    var log = (int)LogAction.AddDocketPrintConfiguration;

                    // Blank screen, user, branch and super-user values are passed as empty
                    // strings, so the log helper never receives null or whitespace for them.
                    var logentry = ValsaVex.LogActivities.LogActivityExtension.LogEntryAction((LogAction)log, string.IsNullOrWhiteSpace(screenname) ? "" : screenname, dbItem.DocketPrintConfigurationSettings(), GlobalEnumerationSettings.GlobalReasonType.Add, string.IsNullOrWhiteSpace(username) ? "" : username, string.IsNullOrWhiteSpace(branchcode) ? "" : branchcode, string.IsNullOrWhiteSpace(superuserid) ? "" : superuserid);

                    if (logentry != null)
                    {
                        context.LogFiles.InsertOnSubmit(logentry);

                         context.SubmitChanges();
                    }

                    // The ID is read after SubmitChanges, so it is the value the insert produced.
                    // If the method returns it, a positive number means success.
                    MainConfigurationID = dbItem.ID;
                    //configuration
                    if (cPrintconfigurationcollection.DocketPrinterCategoryConfiguration != null && cPrintconfigurationcollection.DocketPrinterCategoryConfiguration.Count > 0)
                    {
                        //Category
                        foreach (var item in cPrintconfigurationcollection.DocketPrinterCategoryConfiguration)
                        {
                            var cItem = item;

                            // The sub-category flag is computed before insertion. A category whose
                            // list is null or empty is still saved, just without children.
                            var PopulateSubCategory = cItem.DocketPrinterSubCategories != null && cItem.DocketPrinterSubCategories.Count > 0;

                            // ConfigurationID is stored as text. For example, header ID 42 is
                            // written as "42", and the later lookups compare against that string
                            // form.
                            Data.DocketPrinterCategoryConfiguration catdbItem = new Data.DocketPrinterCategoryConfiguration
                            {
                                CategoryName = cItem.CategoryName,
                                CreatedDate = DateTime.Now,
                                LastUpdated = DateTime.Now,
                                ModifiedDateUTC = DateTime.UtcNow,
                                ConfigurationID = MainConfigurationID.ToString(),
                                ID = 0
                            };

                            // Each category is submitted separately so that catdbItem.ID is filled
                            // in before its sub-category rows are built from it.
                            context.DocketPrinterCategoryConfiguration.InsertOnSubmit(catdbItem);

                            context.SubmitChanges();

                            //Log category activity
                            var catlog = (int)LogAction.AddDocketPrintCategoryConfiguration;

                            // The category log uses the same blank-to-empty substitution as the
                            // header log, but the category row supplies the logged settings.
                            var catlogentry = LogActivityExtension.LogEntryAction((LogAction)catlog, string.IsNullOrWhiteSpace(screenname) ? "" : screenname, catdbItem.DocketPrintCategoryConfiguration(), GlobalEnumerationSettings.GlobalReasonType.Add, string.IsNullOrWhiteSpace(username) ? "" : username, string.IsNullOrWhiteSpace(branchcode) ? "" : branchcode, string.IsNullOrWhiteSpace(superuserid) ? "" : superuserid);

                            if (catlogentry != null)
                            {
                                context.LogFiles.InsertOnSubmit(catlogentry);
                                context.SubmitChanges();
                            }

                            //Sub Category

                            if (PopulateSubCategory)
                            {
                                // The list is built all at once, so every sub-category in this
                                // category gets the same CategoryID and ConfigurationID strings.
                                // For example, category 7 under header 42 gives "7" and "42" on
                                // each row.
                                var dbsubItemList = (from sItem in cItem.DocketPrinterSubCategories
                                                     select new Data.DocketPrinterSubCategoryConfiguration
                                                                        {
                                                                            ID = 0,
                                                                            CategoryID = catdbItem.ID.ToString(),
                                                                            ConfigurationID = MainConfigurationID.ToString(),
                                                                            CreatedDate = DateTime.Now,
                                                                            LastUpdated = DateTime.Now,
                                                                            ModifiedDateUTC = DateTime.UtcNow,
                                                                            SubCategoryName = sItem.SubCategoryName
                                                                        }).ToList();
                                if (dbsubItemList.Count > 0)
                                {
                                    // InsertAllOnSubmit queues the whole list, and one
                                    // SubmitChanges writes all of its rows.
                                    context.DocketPrinterSubCategoryConfiguration.InsertAllOnSubmit(dbsubItemList);
                                    context.SubmitChanges();
                                }

                                //Log sub category activity
                                var subcatlog = (int)LogAction.AddDocketPrintSubCategoryConfiguration;

                                // This call passes the Pascal-cased UserName, BranchCode and
                                // ScreenName members, not the lower-case ones used above. It turns
                                // the sub-category rows into a list of activity records, which is
                                // then converted into LogFiles rows.
                                var subcatlogentry = LogActivityExtension.DocketSubCategorylogDetails(dbsubItemList, (LogAction)subcatlog, GlobalEnumerationSettings.GlobalReasonType.Add.ToString(), string.IsNullOrWhiteSpace(UserName) ? string.Empty : UserName, string.IsNullOrWhiteSpace(BranchCode) ? string.Empty : BranchCode
                                                                                                    , string.IsNullOrWhiteSpace(this.ScreenName) ? string.Empty : this.ScreenName, string.IsNullOrWhiteSpace(superuserid) ? string.Empty : superuserid);
                                if (subcatlogentry != null && subcatlogentry.Count > 0)
                                {
                                    var logrecordlist = LogActivityExtension.LogFileListByUserActivityList(subcatlogentry);
                                    if (logrecordlist != null && logrecordlist.Count > 0)
                                    {
                                        context.LogFiles.InsertAllOnSubmit(logrecordlist);
                                        context.SubmitChanges();
                                    }
                                }
                            }

                        }
                    }

                    // Complete is reached only after every category and sub-category has been
                    // written and logged. Returning before it would roll back the whole
                    // collection.
                    scope.Complete();

                    return MainConfigurationID;
                }
                catch (Exception ex)
                {
                    // Disposing the scope without Complete rolls back every row written in this
                    // call, including the header, so no partial collection remains and the caller
                    // gets 0.
                    if (scope != null)
                    {
                        scope.Dispose();
                        return 0;
                    }
                }
                finally
                {

                }

            }
            // This return is reached only when the catch path does not return.
            return 0;
        }


        /// <summary>
        /// Search the docket printer configuration that matches the specified configuration ID
        /// </summary>
        /// <param name="configurationcode"></param>
        /// <returns>Returns the docket printer configuration that matches the specified configuration ID else null</returns>
        public PublicModelInformation.DocketPrintingConfigurationCollection DocketPrintConfigurationCollectionByConfigurationCode(int configurationcode)
        {
            // The result object is created up front but is handed back only if a header was found
            // and mapped.
            PublicModelInformation.DocketPrintingConfigurationCollection cPrintcongurationcollection = new PublicModelInformation.DocketPrintingConfigurationCollection();
            var context = ClientContext;
            // All reads for the header, categories and sub-categories run inside the scope
            // returned by DataManager.CreateNoLockTransaction.
            using (DataManager.CreateNoLockTransaction())
            {
                // SearchDocketPrinterConfigurationByID already returns null for a missing row, a
                // non-positive ID or a query exception, and each of those ends the method with
                // null here.
                Data.DocketPrinterConfiguration docketPrintConfigurationTable = SearchDocketPrinterConfigurationByID(configurationcode);

                if (docketPrintConfigurationTable == null || docketPrintConfigurationTable.ID <= 0)
                {
                    return null;
                }

                // Only the fields listed are copied into the public entity. ModifiedDateUTC is not
                // carried over.
                cPrintcongurationcollection.DocketPrinterConfiguration = new Entity.DocketPrinterConfiguration
                                                                             {
                                                                                 ID = docketPrintConfigurationTable.ID,
                                                                                 BranchCode = docketPrintConfigurationTable.BranchCode,
                                                                                 BranchName = docketPrintConfigurationTable.BranchName,
                                                                                 CreatedDate = docketPrintConfigurationTable.CreatedDate,
                                                                                 IsCashDrawerOpen = docketPrintConfigurationTable.IsCashDrawerOpen,
                                                                                 LastUpdated = docketPrintConfigurationTable.LastUpdated,
                                                                                 
                                                                                 PrinterIdentification = docketPrintConfigurationTable.PrinterIdentification,
                                                                                 PrinterName = docketPrintConfigurationTable.PrinterName
                                                                             };

                // The category list is always non-null for a found header, even when no categories
                // exist, so callers can iterate it without a null check.
                cPrintcongurationcollection.DocketPrinterCategoryConfiguration = new List<Entity.DocketPrinterCategoryConfiguration>();

                // The header's integer ID is passed on and converted to the string form stored in
                // ConfigurationID. A null result means the header has no categories.
                var cCatlist = SearchDocketPrinterCategoryConfigurationListbyConfigCode(docketPrintConfigurationTable.ID);
                if (cCatlist != null && cCatlist.Count > 0)
                {
                    foreach (var citem in cCatlist)
                    {
                        // Sub-categories are fetched once per category, so a header with N
                        // categories runs N further queries.
                        var cCatsublist = SearchDocketPrinterSubCategoryConfigurationListbyCategoryid(citem.ID);

                        var PopulateSubCategory = cCatsublist != null && cCatsublist.Count > 0;

                        var cCatentItem = new Entity.DocketPrinterCategoryConfiguration
                                                         {
                                                             
                                                             ID = citem.ID,
                                                             ConfigurationID = citem.ConfigurationID,
                                                             CategoryName = citem.CategoryName,
                                                             CreatedDate = citem.CreatedDate,
                                                             LastUpdated = citem.LastUpdated,
                                                         };

                        // When a category has no sub-categories, DocketPrinterSubCategories is
                        // left unassigned rather than set to an empty list.
                        if (PopulateSubCategory)
                        {
                            cCatentItem.DocketPrinterSubCategories = (from csubitem in cCatsublist
                                                                      select new Entity.DocketPrinterSubCategoryConfiguration
                                                                                  {
                                                                                            ID = csubitem.ID,
                                                                                            CategoryID = csubitem.CategoryID,
                                                                                            ConfigurationID = csubitem.ConfigurationID,
                                                                                            CreatedDate = csubitem.CreatedDate,
                                                                                            LastUpdated = csubitem.LastUpdated,
                                                                                            SubCategoryName = csubitem.SubCategoryName

                                                                                  }).ToList();
                        }

                        cPrintcongurationcollection.DocketPrinterCategoryConfiguration.Add(cCatentItem);

                    }
                }
            }
            // This check repeats the header test after the scope has closed, so only a collection
            // with a positive header ID is ever returned.
            if (cPrintcongurationcollection.DocketPrinterConfiguration == null || cPrintcongurationcollection.DocketPrinterConfiguration.ID <= 0)
            {
                return null;
            }

            return cPrintcongurationcollection;
        }

        /// <summary>
        /// Search the docket printer configuration that matches the specified ID
        /// </summary>
        /// <param name="recordid"></param>
        /// <returns>Returns the docket printer configuration that matches the specified ID else null</returns>
        public Data.DocketPrinterConfiguration SearchDocketPrinterConfigurationByID(int recordid)
        {
            // The search methods below read through the same ClientContext that the write methods
            // use.
            var context = ClientContext;

            try
            {
                // FirstOrDefault takes the first match if more than one row satisfies the
                // predicate.
                Data.DocketPrinterConfiguration search = context.DocketPrinterConfiguration.Where(DocketPrinterConfigurationPredicate.IsIdExists(recordid)).FirstOrDefault();

                // Rows with an ID of zero or less are treated the same as not found.
                return search != null && search.ID > 0 ? search : null;
            }
            catch (Exception dex)
            {
                // Any query exception is turned into null, so callers cannot tell a failure apart
                // from a missing record.
                return null;
            }
        }

        /// <summary>
        /// Search the docket printer configuration and its subordinate categories and sub categories
        /// based of the specified ID and delete their records.
        /// </summary>
        /// <param name="docketprinterconfiguration"></param>
        /// <returns>true if successful else false</returns>
        public bool DeleteDocketPrinterConfiguration(Data.DocketPrinterConfiguration docketprinterconfiguration)
        {
            // The header, its categories, its sub-categories and all their log and summary rows
            // are deleted or written within this single scope.
            var context = ClientContext;
            using (var scope = new TransactionScope())
            {
                try
                {
                    // Only the ID of the passed object is used. The row to delete is loaded fresh
                    // from the context.
                    var recordid = docketprinterconfiguration.ID;
                    // SingleOrDefault throws if more than one row matches. That exception is
                    // caught below, and the method returns false.
                    Data.DocketPrinterConfiguration delitems =
                        context.DocketPrinterConfiguration.Where(DocketPrinterConfigurationPredicate.IsIdExists(recordid)).SingleOrDefault();

                    // A missing header skips every step and falls through to return false, so
                    // children are never deleted on their own.
                    if (delitems != null && delitems.ID > 0)
                    {

                        // The header is removed and submitted before its children. The delete
                        // summary and log below use values from the loaded delitems object.
                        context.DocketPrinterConfiguration.DeleteOnSubmit(delitems);

                        context.SubmitChanges();

                        //Summary Log
                        var logsummary = LogActivityExtension.LogDeleteSummary(delitems.ID, GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintConfiguration);

                        // A summary row is stored only when the helper returns one with a positive
                        // RecordNumber.
                        if (logsummary != null && logsummary.RecordNumber > 0)
                        {
                            context.DeleteLogEntryDataSummary.InsertOnSubmit(logsummary);
                            context.SubmitChanges();
                        }


                        //log delete action
                        var deletelog = LogActivityExtension.LogEntryAction(LogAction.DeleteDocketPrintConfiguration, string.IsNullOrWhiteSpace(screenname) ? "" : screenname, delitems.DocketPrintConfigurationSettings(),
                                                        GlobalEnumerationSettings.GlobalReasonType.Delete, string.IsNullOrWhiteSpace(username) ? "api" : username, !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                        // In the delete logs, a blank user name is recorded as "api", not as an
                        // empty string.
                        if (deletelog != null)
                        {
                            context.LogFiles.InsertOnSubmit(deletelog);

                            context.SubmitChanges();
                        }

                        //Category Log
                        var delcategorylist = context.DocketPrinterCategoryConfiguration.Where(DocketPrinterCategoryConfigurationPredicate.IsConfigCodeExists(recordid.ToString())).ToList();

                        // Categories were found through the string form of the header ID, matching
                        // how ConfigurationID is written on create. For example, ID 42 finds rows
                        // whose ConfigurationID is "42".
                        if (delcategorylist != null && delcategorylist.Count > 0)
                        {
                            context.DocketPrinterCategoryConfiguration.DeleteAllOnSubmit(delcategorylist);

                            // The category rows are deleted before their log entries are built,
                            // which the helper receives as the deleted list.
                            context.SubmitChanges();

                            //log delete action
                            var delcategorylog = LogActivityExtension.DocketCategorylogDetails(delcategorylist, LogAction.DeleteDocketPrintCategoryConfiguration, GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(),
                                                                                                string.IsNullOrWhiteSpace(username) ? "api" : username, !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "", 
                                                                                                !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);

                            if (delcategorylog != null && delcategorylog.Count > 0)
                            {
                                var logrecordlist = LogActivityExtension.LogFileListByUserActivityList(delcategorylog);
                                // Unlike the create path, only null is checked here. An empty log
                                // list still goes through InsertAllOnSubmit and SubmitChanges.
                                if (logrecordlist != null)
                                {
                                    context.LogFiles.InsertAllOnSubmit(logrecordlist);
                                    context.SubmitChanges();
                                }
                            }
                            
                            //Summary Log
                            var catlogsummarydata = LogActivityExtension.LogDeleteSummary(delcategorylist, GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintCategoryConfiguration);

                            // One summary row per deleted category is expected from this overload,
                            // which takes the whole list.
                            if (catlogsummarydata != null && catlogsummarydata.Count > 0)
                            {
                                context.DeleteLogEntryDataSummary.InsertAllOnSubmit(catlogsummarydata);
                                context.SubmitChanges();
                            }
                        }


                        // Sub-categories are found directly by the header's integer ID, not
                        // through the deleted categories, so they are removed even if no category
                        // rows remained.
                        var delsubcategorylist = context.DocketPrinterSubCategoryConfiguration.Where(DocketPrinterSubCategoryConfigurationPredicate.IsConfigurationCodeExists(recordid)).ToList();

                        if (delsubcategorylist != null && delsubcategorylist.Count > 0)
                        {
                            context.DocketPrinterSubCategoryConfiguration.DeleteAllOnSubmit(delsubcategorylist);

                            context.SubmitChanges();

                            //Log delete docket printer sub category Log
                            var delsubcategorylog = LogActivityExtension.DocketSubCategorylogDetails(delsubcategorylist, LogAction.DeleteDocketPrintSubCategoryConfiguration, GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(),
                                                                                                    string.IsNullOrWhiteSpace(username) ? "api" : username, !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "", !string.IsNullOrWhiteSpace(screenname) ? screenname : "", 
                                                                                                    !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                            if (delsubcategorylog != null && delsubcategorylog.Count > 0)
                            {
                                var logrecordlist = LogActivityExtension.LogFileListByUserActivityList(delsubcategorylog);
                                if (logrecordlist != null)
                                {
                                    context.LogFiles.InsertAllOnSubmit(logrecordlist);
                                    context.SubmitChanges();
                                }
                            }

                            // The sub-category summary rows follow the same pattern as the
                            // categories: delete first, then activity log, then summary.
                            var delcatsublogsummary = LogActivityExtension.LogDeleteSummary(delsubcategorylist, GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintSubCategoryConfiguration);

                            if (delcatsublogsummary != null && delcatsublogsummary.Count > 0)
                            {
                                context.DeleteLogEntryDataSummary.InsertAllOnSubmit(delcatsublogsummary);
                                context.SubmitChanges();
                            }
                        }

                        // Complete runs only after the header and both child tables have been
                        // processed. An exception at any step before it rolls back all deletes and
                        // log rows.
                        scope.Complete();

                        return true;
                    }

                }
                catch (Exception ex)
                {
                    // Disposing without Complete rolls back the header delete and any child
                    // deletes already submitted in this scope.
                    if (scope != null)
                    {
                        scope.Dispose();
                        return false;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Search and update the docket printer configuration based of the ID
        /// </summary>
        /// <param name="docketprinterconfiguration"></param>
        /// <returns>Returns the updated docket printer configuration if successful else null</returns>
        public Entity.DocketPrinterConfiguration EditDocketPrinterConfiguration(Data.DocketPrinterConfiguration docketprinterconfiguration)
        {

            // Only the printer fields and the cash-drawer flag can be changed here. Branch code
            // and name stay as they are in the stored row.
            var context = ClientContext;
            using (var scope = new TransactionScope())
            {
                try
                {
                    // The incoming object acts only as a source of the ID and new values; the
                    // tracked row loaded below is what gets changed.
                    var recordid = docketprinterconfiguration.ID;
                    Data.DocketPrinterConfiguration updateitem = context.DocketPrinterConfiguration.Where(DocketPrinterConfigurationPredicate.IsIdExists(recordid)).FirstOrDefault();

                    // If no row has this ID, nothing is written and the method ends with null.
                    if (updateitem != null && updateitem.ID > 0)
                    {
                        try
                        {
                            // Changing properties on the tracked row is enough for SubmitChanges
                            // to issue the update; no explicit attach is needed.
                            updateitem.IsCashDrawerOpen = docketprinterconfiguration.IsCashDrawerOpen;
                            updateitem.LastUpdated = DateTime.Now;
                            updateitem.ModifiedDateUTC = DateTime.UtcNow;

                            updateitem.PrinterIdentification = docketprinterconfiguration.PrinterIdentification;
                            updateitem.PrinterName = docketprinterconfiguration.PrinterName;

                            context.SubmitChanges();

                            //log update action
                            var log = (int)LogAction.UpdateDocketPrintConfiguration;

                            // The screen name is chosen by testing screenname but passing
                            // ScreenName, and the user and branch values come from the
                            // Pascal-cased members.
                            var logentry = ValsaVex.LogActivities.LogActivityExtension.LogEntryAction((LogAction)log, string.IsNullOrWhiteSpace(screenname) ? "" : ScreenName, updateitem.DocketPrintConfigurationSettings(), GlobalEnumerationSettings.GlobalReasonType.Update, string.IsNullOrWhiteSpace(UserName) ? "" : UserName, string.IsNullOrWhiteSpace(BranchCode) ? "" : BranchCode, string.IsNullOrWhiteSpace(superuserid) ? "" : superuserid);

                            if (logentry != null)
                            {
                                context.LogFiles.InsertOnSubmit(logentry);

                                context.SubmitChanges();
                            }

                            // The scope is completed before the return object is built, so the
                            // update and its log entry are committed even though the mapping below
                            // has not yet run.
                            scope.Complete();

                            // The returned entity reflects the stored row after the update,
                            // including the new LastUpdated. ModifiedDateUTC is not included.
                            return new Entity.DocketPrinterConfiguration
                                       {
                                           ID = updateitem.ID,
                                           BranchCode = updateitem.BranchCode,
                                           BranchName = updateitem.BranchName,
                                           
                                           IsCashDrawerOpen = updateitem.IsCashDrawerOpen,
                                           CreatedDate = updateitem.CreatedDate,
                                           LastUpdated = updateitem.LastUpdated,

                                           PrinterIdentification = updateitem.PrinterIdentification,
                                           PrinterName = updateitem.PrinterName,
                                       };

                        }
                        catch (Exception iex)
                        {
                            // An exception during the update or its logging disposes the scope
                            // without Complete, so the field changes and log row are rolled back.
                            if (scope != null)
                            {
                                scope.Dispose();
                            }
                            return null;
                        }
                    }
                }
                catch (Exception dex)
                {
                    // An exception while loading the row also yields null. The using block
                    // disposes the scope without Complete.
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Create a new docket printer configuration
        /// </summary>
        /// <param name="docketprinterconfiguration"></param>
        /// <returns>Returns the new created docket printer configuration if successful else returns null </returns>
        public Entity.DocketPrinterConfiguration AddDocketPrinterConfiguration(Data.DocketPrinterConfiguration docketprinterconfiguration)
        {
            // Unlike CreateDocketPrinterConfigurationCollection, this inserts the caller's own
            // object, so that object is changed and tracked by the context.
            var context = ClientContext;

            using (var scope = new TransactionScope())
            {
                try
                {
                    // ID is reset to 0 and the three timestamps overwritten, so whatever the
                    // caller supplied for them is ignored.
                    docketprinterconfiguration.ID = 0;
                    docketprinterconfiguration.LastUpdated = DateTime.Now;
                    docketprinterconfiguration.CreatedDate = DateTime.Now;
                    docketprinterconfiguration.ModifiedDateUTC = DateTime.UtcNow;

                    // After SubmitChanges, docketprinterconfiguration.ID holds the value produced
                    // by the insert, and the log and returned entity read it.
                    context.DocketPrinterConfiguration.InsertOnSubmit(docketprinterconfiguration);

                    context.SubmitChanges();

                    //log add action
                    var log = (int)LogAction.AddDocketPrintConfiguration;

                    // The logged settings come from the inserted object after submit, so they
                    // include its new ID and timestamps.
                    var logentry = ValsaVex.LogActivities.LogActivityExtension.LogEntryAction((LogAction)log, string.IsNullOrWhiteSpace(screenname) ? "" : screenname, docketprinterconfiguration.DocketPrintConfigurationSettings(), GlobalEnumerationSettings.GlobalReasonType.Add, string.IsNullOrWhiteSpace(username) ? "" : username, string.IsNullOrWhiteSpace(branchcode) ? "" : branchcode, string.IsNullOrWhiteSpace(superuserid) ? "" : superuserid);

                    if (logentry != null)
                    {
                        context.LogFiles.InsertOnSubmit(logentry);

                        context.SubmitChanges();
                    }


                    // The header and its log row are committed together here. No category or
                    // sub-category rows are created by this method.
                    scope.Complete();

                    // The entity returned is a fresh copy of the inserted row's fields, without
                    // ModifiedDateUTC.
                    return new Entity.DocketPrinterConfiguration
                               {
                                   ID = docketprinterconfiguration.ID,
                                   BranchCode = docketprinterconfiguration.BranchCode,
                                   BranchName = docketprinterconfiguration.BranchName,
                                   CreatedDate = docketprinterconfiguration.CreatedDate,
                                   IsCashDrawerOpen = docketprinterconfiguration.IsCashDrawerOpen,
                                   LastUpdated = docketprinterconfiguration.LastUpdated,
                                   PrinterIdentification = docketprinterconfiguration.PrinterIdentification,
                                   PrinterName = docketprinterconfiguration.PrinterName
                               };

                }
                catch (Exception dex)
                {
                    // On failure the insert and log row are rolled back and the caller gets null.
                    // Their object may still carry the ID and timestamps set above.
                    if (scope != null)
                    {
                        scope.Dispose();
                    }
                    return null;
                }
            }
        }
        #endregion

        #region Docket Print (Category Configuration)
        /// <summary>
        /// Search the docket printer category configuration that matches the specified ID
        /// </summary>
        /// <param name="recordid"></param>
        /// <returns>Returns the docket printer category configuration if successful else returns null otherwise </returns>
        public Data.DocketPrinterCategoryConfiguration SearchDocketPrinterCategoryConfigurationByid(int recordid)
        {
            // Category search by ID follows the same pattern as the header search: a missing row,
            // a non-positive ID or an exception all yield null.
            var context = ClientContext;

            try
            {
                // FirstOrDefault returns the first matching category if the predicate matches
                // several rows.
                Data.DocketPrinterCategoryConfiguration search = context.DocketPrinterCategoryConfiguration.Where(DocketPrinterCategoryConfigurationPredicate.IsIdExists(recordid)).FirstOrDefault();

                return search != null && search.ID > 0 ? search : null;
            }
            catch (Exception dex)
            {
                return null;
            }
        }

        /// <summary>
        /// Search the docket printer category configuration that matches the specified configuration ID
        /// </summary>
        /// <param name="configurationcode"></param>
        /// <returns>Returns the docket printer category configuration list that matches the specified configuration ID if successful else returns null otherwise</returns>
        public List<Data.DocketPrinterCategoryConfiguration> SearchDocketPrinterCategoryConfigurationListbyConfigCode(int configurationcode)
        {
            // The integer configuration ID is converted to text because categories store
            // ConfigurationID as a string. For example, 42 is searched as "42".
            var cCatList = ClientContext.DocketPrinterCategoryConfiguration.Where(DocketPrinterCategoryConfigurationPredicate.IsConfigCodeExists(configurationcode.ToString())).ToList();

            // An empty result is returned as null, not as an empty list, so callers must check for
            // null before using Count or iterating. No exception is caught here.
            if (cCatList == null || cCatList.Count <= 0)
            {
                return null;
            }
            return cCatList;
        }
        #endregion

        #region Docket Print (Sub Category Configuration)
        /// <summary>
        /// Search the docket printer sub category configuration that matches the specified Category ID
        /// </summary>
        /// <param name="categorycode"></param>
        /// <returns>Returns the docket printer sub category configuration list that matches the specified category ID if successful else returns null otherwise</returns>
        public List<Data.DocketPrinterSubCategoryConfiguration> SearchDocketPrinterSubCategoryConfigurationListbyCategoryid(int categorycode)
        {
            // The integer category ID is passed straight to the predicate, which matches
            // sub-category rows by their category.
            var cCatsubList = ClientContext.DocketPrinterSubCategoryConfiguration.Where(DocketPrinterSubCategoryConfigurationPredicate.IsCategoryCodeExists(categorycode)).ToList();

            // As with categories, no matches gives null rather than an empty list.
            // DocketPrintConfigurationCollectionByConfigurationCode relies on this to decide
            // whether to fill DocketPrinterSubCategories.
            if (cCatsubList == null || cCatsubList.Count <= 0)
            {
                return null;
            }
            return cCatsubList;
        }

        #endregion
    }
}
