/*
 * Adds, edits and deletes docket printer categories and sub categories through the data context,
 * renames or prunes master category text for account types, and formats single records into log
 * text. Each docket printer write runs inside a TransactionScope: the row change is submitted
 * first, audit rows go to LogFiles (and, for deletes, to DeleteLogEntryDataSummary) after it, and
 * nothing is kept until scope.Complete() runs. Log entries take screenname, username, branchcode
 * and superuserid from class state, putting empty text or "api" in place of blank values. Failures
 * are swallowed and reported as false or null instead of exceptions. The LogDetails helpers turn
 * one entity into one line of labelled values.
 */
using ValsaVex.Booking;
using ValsaVex.LogActivities;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Booking.Data;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;
using ValsaVex.Maintenance.Entity;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Transactions;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Db;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        // Delete a Docket Printer Configuration
        /// <summary>
        /// Delete a Docket Printer Configuration
        /// </summary>
        /// <param name="docketprintercategoryconfiguration">a docket Printer Category Configuration</param>
        /// <returns> result</returns>
        public bool DeleteDocketPrinterCategoryConfiguration(Data.DocketPrinterCategoryConfiguration docketprintercategoryconfiguration)
        {
            // Deletes the category, its audit rows and every sub category whose category code
            // equals the category ID, all in one transaction. It returns true only when the
            // category row existed and every step succeeded.
            var db = ClientContext;
            // Every SubmitChanges below enlists in this scope, so nothing is kept unless
            // scope.Complete() runs. Leaving the block through return false or an exception rolls
            // back all of it.
            using (var scope = new TransactionScope())
            {
                try
                {
                    // Only the ID of the argument picks the row to delete; its other fields are
                    // used only to build the log text.
                    var recordid = docketprintercategoryconfiguration.ID;
                    // SingleOrDefault throws when more than one row matches the ID, and the catch
                    // turns that into false with nothing deleted.
                    var result = db.DocketPrinterCategoryConfiguration
                                           .Where(DocketPrinterCategoryConfigurationPredicate.IsIdExists(recordid))
                                           .SingleOrDefault();

                    // A missing row, or one with an ID of zero or less, is treated as not found
                    // and returns false without touching the database.
                    if (result != null && result.ID > 0)
                    {
                        //First Delete the Item on the database
                        db.DocketPrinterCategoryConfiguration.DeleteOnSubmit(result);
                        // Submitting here, before any audit row is added, means a failing delete
                        // stops the method before any summary or log is written.
                        db.SubmitChanges();

                        // Then add in the Deletion Log Summary
                        var finalsummaryentry = LogActivityExtension.LogDeleteSummary(result.ID, Tool.GlobalEnumeration.GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintCategoryConfiguration);
                        // The summary is written only when the helper returns an entry with a
                        // positive RecordNumber; otherwise the delete goes on without a summary
                        // row.
                        if (finalsummaryentry != null && finalsummaryentry.RecordNumber > 0)
                        {
                            db.DeleteLogEntryDataSummary.InsertOnSubmit(finalsummaryentry);
                            db.SubmitChanges();
                        }

                        // Save Log
                        var log = LogActivityExtension.LogEntryAction(LogAction.DeleteDocketPrintCategory,
                                                                      !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                                      LogActivityExtension.DocketPrintCategoryConfiguration(docketprintercategoryconfiguration),
                                                                      GlobalEnumerationSettings.GlobalReasonType.Delete,
                                                                      !string.IsNullOrWhiteSpace(username) ? username : "api",
                                                                      !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                                                      !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);

                        // The log text is built from the caller's object, not the loaded row. A
                        // blank username is recorded as "api", so "  " logs as "api". A null log
                        // is skipped and does not stop the delete.
                        if (log != null)
                        {
                            db.LogFiles.InsertOnSubmit(log);
                            db.SubmitChanges();
                        }

                        //Get a list of all the Sub Categories that has this category code.
                        List<Data.DocketPrinterSubCategoryConfiguration> alldocketprintersubconfiguration = db.DocketPrinterSubCategoryConfiguration
                                                                                                        .Where(DocketPrinterSubCategoryConfigurationPredicate.IsCategoryCodeExists(recordid)).ToList();

                        //Delete the Sub Categories related to this category
                        if (alldocketprintersubconfiguration != null && alldocketprintersubconfiguration.Count > 0)
                        {
                            //Delete all the sub categories related to this main category first
                            db.DocketPrinterSubCategoryConfiguration.DeleteAllOnSubmit(alldocketprintersubconfiguration);
                            // Sub categories are matched by IsCategoryCodeExists with the
                            // category's ID, so deleting category 12 removes every sub category
                            // whose category code is 12. They go after the parent and its log, in
                            // the same transaction.
                            db.SubmitChanges();

                            //Add in the Log Entry Details for all Deletion
                            var alllogfiles = alldocketprintersubconfiguration.DocketSubCategorylogDetails(LogAction.DeleteDocketPrintSubCategory,
                                                                                                             GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(),
                                                                                                             !string.IsNullOrWhiteSpace(username) ? username : "api",
                                                                                                             !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                                                                                             !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                                                                             !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                            // One log entry is built for each deleted sub category; when the
                            // helper returns none, logging is skipped but the deletion still
                            // stands.
                            if (alllogfiles != null && alllogfiles.Count > 0)
                            {
                                // The activity list is converted into LogFiles rows, which are
                                // inserted together in one submit.
                                var listofallloggings = alllogfiles.LogFileListByUserActivityList();
                                if (listofallloggings != null)
                                {
                                    //Attached the logging to log entry
                                    db.LogFiles.InsertAllOnSubmit(listofallloggings);
                                    db.SubmitChanges();
                                }
                            }

                            // Then add in the Deletion Log Summary
                            var finalsubsummaryentry = alldocketprintersubconfiguration.LogDeleteSummary(Tool.GlobalEnumeration.GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintSubCategoryConfiguration);
                            // LogDeleteSummary over the whole list gives the summary rows for all
                            // deleted sub categories, and they are inserted together.
                            if (finalsubsummaryentry != null && finalsubsummaryentry.Count > 0)
                            {
                                db.DeleteLogEntryDataSummary.InsertAllOnSubmit(finalsubsummaryentry);
                                db.SubmitChanges();
                            }
                        }

                        //Commit the Transaction to the database
                        scope.Complete();
                        // Reached only after every submit succeeded; Complete marks the scope to
                        // commit when the using block disposes it.
                        return true;
                    }
                    else
                    {
                        // Nothing was submitted on this path, so the scope that was never
                        // completed has nothing to roll back.
                        return false;
                    }
                }
                catch (Exception)
                {
                    // Any exception from the query, a submit or a log helper lands here. The scope
                    // was never completed, so disposing it rolls back every submit made so far,
                    // and the caller sees only false.
                    if (scope != null) scope.Dispose();
                    return false;
                }
            }
        }

        /// <summary>
        /// Edit Docket Printer Category Configuration
        /// </summary>
        /// <param name="docketprintercategoryconfiguration">Docket Printer Category Configuration</param>
        /// <returns> results</returns>
        public Entity.DocketPrinterCategoryConfiguration EditDocketPrinterCategoryConfiguration(Data.DocketPrinterCategoryConfiguration docketprintercategoryconfiguration)
        {
            // Overwrites CategoryName and ConfigurationID of an existing category, stamps local
            // and UTC change times, logs the edit and returns a new Entity copy. It returns null
            // when the ID is not found or any step throws.
            var db = ClientContext;
            using (var scope = new TransactionScope())
            {
                try
                {
                    var recordid = docketprintercategoryconfiguration.ID;
                    // The changes below reach the database only through db.SubmitChanges(), so the
                    // row returned by this lookup must be tracked by that same context.
                    var result = this.SearchDocketPrinterCategoryConfigurationByid(recordid);
                    // IDs of zero or less count as not found and give null.
                    if (result != null && result.ID > 0)
                    {
                        // LastUpdated uses local time while ModifiedDateUTC uses UTC, so the two
                        // stored values differ by the server's offset.
                        result.LastUpdated = System.DateTime.Now;

                        //other details for update
                        result.CategoryName = docketprintercategoryconfiguration.CategoryName;
                        result.ConfigurationID = docketprintercategoryconfiguration.ConfigurationID;
                        result.ModifiedDateUTC = DateTime.UtcNow;

                        // Saving before logging means the log is built from the row as it now
                        // stands, with the new values.
                        db.SubmitChanges();

                        //Save Log
                        var log = LogActivityExtension.LogEntryAction(LogAction.UpdateDocketPrintCategory,
                                                                      !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                                      LogActivityExtension.DocketPrintCategoryConfiguration(result),
                                                                      GlobalEnumerationSettings.GlobalReasonType.Edit,
                                                                      !string.IsNullOrWhiteSpace(username) ? username : "",
                                                                      !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                                                      !string.IsNullOrWhiteSpace(superuserid) ? superuserid : "");
                        // Unlike the delete methods, the edit log puts empty text, not "api", in
                        // place of a blank username.
                        if (log != null)
                        {
                            db.LogFiles.InsertOnSubmit(log);
                            db.SubmitChanges();
                        }

                        //Commit the Transaction to the database
                        scope.Complete();

                        // The returned Entity copies ID, CategoryName, ConfigurationID,
                        // CreatedDate and LastUpdated; ModifiedDateUTC is not carried across.
                        Entity.DocketPrinterCategoryConfiguration resultupdated = new Entity.DocketPrinterCategoryConfiguration()
                        {
                            ID = result.ID,
                            CategoryName = result.CategoryName,
                            ConfigurationID = result.ConfigurationID,
                            CreatedDate = result.CreatedDate,
                            LastUpdated = result.LastUpdated,
                        };
                        return resultupdated;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    // On failure the scope is disposed without being completed, which rolls back
                    // the update and its log, and null tells the caller the edit did not happen.
                    if (scope != null) scope.Dispose();
                    return null;
                }
            }
        }

        /// <summary>
        /// To add a Docket Printer Configuration 
        /// </summary>
        /// <param name="docketprintercategoryconfiguration">a new Docket Printer Category Configuration</param>
        /// <returns>result</returns>
        public Entity.DocketPrinterCategoryConfiguration AddDocketPrinterCategoryConfiguration(Data.DocketPrinterCategoryConfiguration docketprintercategoryconfiguration)
        {
            // Inserts a new category and its add log in one transaction and returns an Entity copy
            // of the stored values, or null on any exception.
            var db = ClientContext;
            using (var scope = new TransactionScope())
            {
                try
                {
                    // Clearing ID means any key the caller supplied is not used for the insert.
                    docketprintercategoryconfiguration.ID = 0;
                    // The caller's object is changed in place: its CreatedDate, LastUpdated and
                    // ModifiedDateUTC are replaced with the current time.
                    docketprintercategoryconfiguration.CreatedDate = System.DateTime.Now;
                    docketprintercategoryconfiguration.LastUpdated = System.DateTime.Now;
                    docketprintercategoryconfiguration.ModifiedDateUTC = DateTime.UtcNow;

                    db.DocketPrinterCategoryConfiguration.InsertOnSubmit(docketprintercategoryconfiguration);
                    // The insert is submitted before the log is built, so the log and the returned
                    // copy read the object as it stands after the save.
                    db.SubmitChanges();


                    var log = LogActivityExtension.LogEntryAction(LogAction.AddDocketPrintCategory,
                                                                  !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                                  LogActivityExtension.DocketPrintCategoryConfiguration(docketprintercategoryconfiguration),
                                                                  GlobalEnumerationSettings.GlobalReasonType.Add,
                                                                  !string.IsNullOrWhiteSpace(username) ? username : "",
                                                                  !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                                                  !string.IsNullOrWhiteSpace(superuserid) ? superuserid : "");

                    // No log is written when the helper returns null, but the insert is still
                    // committed.
                    if (log != null)
                    {
                        db.LogFiles.InsertOnSubmit(log);
                        db.SubmitChanges();
                    }

                    //Commit the Transaction to the database
                    scope.Complete();

                    // The copy is taken from the inserted object after the save and leaves out
                    // ModifiedDateUTC.
                    Entity.DocketPrinterCategoryConfiguration result = new Entity.DocketPrinterCategoryConfiguration()
                    {
                        ID = docketprintercategoryconfiguration.ID,
                        ConfigurationID = docketprintercategoryconfiguration.ConfigurationID,
                        CategoryName = docketprintercategoryconfiguration.CategoryName,
                        CreatedDate = docketprintercategoryconfiguration.CreatedDate,
                        LastUpdated = docketprintercategoryconfiguration.LastUpdated,
                    };
                    return result;
                }
                catch (Exception)
                {
                    // Disposing the scope without completing it rolls back the insert, and null
                    // signals failure; the caller's object keeps the timestamps set above.
                    if (scope != null) scope.Dispose();
                    return null;
                }
            }
        }

        /// <summary>
        /// Search Docket Printer Sub Category Configuration by Id
        /// </summary>
        /// <param name="recordid">Record Id to find for</param>
        /// <returns>result with settings</returns>
        public Data.DocketPrinterSubCategoryConfiguration SearchDocketPrinterSubCategoryConfigurationByid(int recordid)
        {
            // Looks up a sub category by ID and returns the data row itself. It returns null when
            // the row is missing, has an ID of zero or less, or the query throws.
            var db = ClientContext;
            try
            {
                // FirstOrDefault returns the first match when several rows share an ID, while the
                // delete methods use SingleOrDefault, which throws in that case.
                Data.DocketPrinterSubCategoryConfiguration result = db.DocketPrinterSubCategoryConfiguration.Where(DocketPrinterSubCategoryConfigurationPredicate.IsIdExists(recordid)).FirstOrDefault();
                if (result != null && result.ID > 0)
                {
                    return result;
                }
                return null;
            }
            catch (Exception)
            {
                // Errors are swallowed, so callers cannot tell a failed query from a missing row.
                return null;
            }
        }


        /// <summary>
        /// To update the Docket Printer Sub Configuration
        /// </summary>
        /// <param name="docketprintersubcategoryconfiguration">Docket Printer Sub Category Configuration</param>
        /// <returns>resultant updated configuration</returns>
        public Entity.DocketPrinterSubCategoryConfiguration EditDocketPrinterSubCategoryConfiguration(Data.DocketPrinterSubCategoryConfiguration docketprintersubcategoryconfiguration)
        {
            // Overwrites CategoryID, ConfigurationID and SubCategoryName of an existing sub
            // category, logs the edit and returns an Entity copy. It returns null when the row is
            // missing or any step throws.
            var db = ClientContext;
            using (var scope = new TransactionScope())
            {
                try
                {
                    var recordid = docketprintersubcategoryconfiguration.ID;
                    // The row from this lookup is changed in place and saved by
                    // db.SubmitChanges(), so it must be tracked by that same context.
                    var result = this.SearchDocketPrinterSubCategoryConfigurationByid(recordid);
                    if (result != null && result.ID > 0)
                    {
                        // CategoryID is taken as given and is not checked against existing
                        // categories here.
                        result.CategoryID = docketprintersubcategoryconfiguration.CategoryID;
                        result.ConfigurationID = docketprintersubcategoryconfiguration.ConfigurationID;
                        result.SubCategoryName = docketprintersubcategoryconfiguration.SubCategoryName;

                        //other details for update
                        result.LastUpdated = System.DateTime.Now;
                        // Both timestamps come from the clock at the time of the edit, one local
                        // and one UTC.
                        result.ModifiedDateUTC = DateTime.UtcNow;

                        db.SubmitChanges();

                        // The log text is built from the updated row, and a blank username is
                        // recorded as "api".
                        var log = LogActivityExtension.LogEntryAction(LogAction.UpdateDocketPrintSubCategory,
                                                                      !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                                      LogActivityExtension.DocketPrintSubCategorySettings(result),
                                                                      GlobalEnumerationSettings.GlobalReasonType.Edit,
                                                                      !string.IsNullOrWhiteSpace(username) ? username : "api",
                                                                      !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                                                      !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);
                        if (log != null)
                        {
                            db.LogFiles.InsertOnSubmit(log);
                            db.SubmitChanges();
                        }

                        //Commit the Transaction to the database
                        scope.Complete();

                        // The Entity copy carries six fields and leaves out ModifiedDateUTC.
                        Entity.DocketPrinterSubCategoryConfiguration resultupdated = new Entity.DocketPrinterSubCategoryConfiguration()
                        {
                            ID = result.ID,
                            CategoryID = result.CategoryID,
                            ConfigurationID = result.ConfigurationID,
                            CreatedDate = result.CreatedDate,
                            LastUpdated = result.LastUpdated,
                            SubCategoryName = result.SubCategoryName,
                        };
                        return resultupdated;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    // An exception rolls back both the update and its log, and null is returned
                    // instead of rethrowing.
                    if (scope != null) scope.Dispose();
                    return null;
                }
            }
        }

        /// <summary>
        /// Delete Docket Printer Sub Category Configuration
        /// </summary>
        /// <param name="docketprintersubcategoryconfiguration">A docket printer sub category</param>
        /// <returns>a retult</returns>
        public bool DeleteDocketPrinterSubCategoryConfiguration(Data.DocketPrinterSubCategoryConfiguration docketprintersubcategoryconfiguration)
        {
            // Deletes one sub category and writes its log entry and deletion summary in one
            // transaction. It returns true only when the row existed and every submit succeeded.
            var db = ClientContext;
            using (var scope = new TransactionScope())
            {
                try
                {
                    var recordid = docketprintersubcategoryconfiguration.ID;
                    // SingleOrDefault throws on a duplicated ID, which the catch reports as false.
                    var result = db.DocketPrinterSubCategoryConfiguration
                                           .Where(DocketPrinterSubCategoryConfigurationPredicate.IsIdExists(recordid))
                                           .SingleOrDefault();

                    // Missing rows, and rows with an ID of zero or less, give false with no
                    // changes.
                    if (result != null && result.ID > 0)
                    {
                        //First Delete the Item on the database
                        db.DocketPrinterSubCategoryConfiguration.DeleteOnSubmit(result);
                        // Here the log entry is written before the deletion summary, the reverse
                        // of the order in the category delete; both commit or roll back together.
                        db.SubmitChanges();

                        // Save Log
                        var log = LogActivityExtension.LogEntryAction(LogAction.DeleteDocketPrintSubCategory,
                                                                      !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                                      LogActivityExtension.DocketPrintSubCategorySettings(result),
                                                                      GlobalEnumerationSettings.GlobalReasonType.Delete,
                                                                      !string.IsNullOrWhiteSpace(username) ? username : "api",
                                                                      !string.IsNullOrWhiteSpace(branchcode) ? branchcode : "",
                                                                      !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);

                        // The log text was built from the loaded row rather than from the caller's
                        // object, so it records the stored values.
                        if (log != null)
                        {
                            db.LogFiles.InsertOnSubmit(log);
                            db.SubmitChanges();
                        }

                        // Then add in the Deletion Log Summary
                        var finalsummaryentry = LogActivityExtension.LogDeleteSummary(result.ID, Tool.GlobalEnumeration.GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintSubCategoryConfiguration);
                        // A null summary, or one with a RecordNumber of zero or less, is skipped.
                        if (finalsummaryentry != null && finalsummaryentry.RecordNumber > 0)
                        {
                            db.DeleteLogEntryDataSummary.InsertOnSubmit(finalsummaryentry);
                            db.SubmitChanges();
                        }

                        //Commit the Transaction to the database
                        scope.Complete();
                        // True is returned after Complete, so the delete, its log and its summary
                        // commit when the scope is disposed.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    // Any failure undoes the delete and its audit rows and returns false.
                    if (scope != null) scope.Dispose();
                    return false;
                }
            }
        }

        /// <summary>
        /// To add a Docket Printer Sub Category Configuration
        /// </summary>
        /// <param name="docketprintersubcategoryconfiguration">a Docket Printer Sub Category Configuration</param>
        /// <returns>a document printer sub category configuration response</returns>
        public Entity.DocketPrinterSubCategoryConfiguration AddDocketPrinterSubCategoryConfiguration(Data.DocketPrinterSubCategoryConfiguration docketprintersubcategoryconfiguration)
        {
            // Inserts a new sub category with fresh timestamps, and its add log, in one
            // transaction and returns an Entity copy, or null on any exception.
            var db = ClientContext;
            using (var scope = new TransactionScope())
            {
                try
                {
                    // ID is reset so the caller's value is not used as the key of the new row.
                    docketprintersubcategoryconfiguration.ID = 0;
                    // The caller's object is changed in place; its own timestamps are replaced by
                    // the current local and UTC times.
                    docketprintersubcategoryconfiguration.LastUpdated = System.DateTime.Now;
                    docketprintersubcategoryconfiguration.CreatedDate = System.DateTime.Now;
                    docketprintersubcategoryconfiguration.ModifiedDateUTC = DateTime.UtcNow;

                    db.DocketPrinterSubCategoryConfiguration.InsertOnSubmit(docketprintersubcategoryconfiguration);
                    // The insert is saved before logging, so the log reads the object as stored.
                    db.SubmitChanges();

                    // A blank user is logged here as empty text rather than "api".
                    var log = LogActivityExtension.LogEntryAction(LogAction.AddDocketPrintSubCategory,
                                                                  !string.IsNullOrWhiteSpace(screenname) ? screenname : "",
                                                                  LogActivityExtension.DocketPrintSubCategorySettings(docketprintersubcategoryconfiguration),
                                                                  GlobalEnumerationSettings.GlobalReasonType.Add,
                                                                  !string.IsNullOrWhiteSpace(UserName) ? UserName : string.Empty,
                                                                  !string.IsNullOrWhiteSpace(BranchCode) ? branchcode : "",
                                                                  !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);

                    // A null log entry is skipped, and the insert still commits.
                    if (log != null)
                    {
                        db.LogFiles.InsertOnSubmit(log);
                        db.SubmitChanges();
                    }

                    //Commit the Transaction to the database
                    scope.Complete();

                    // The copy is taken after the save and includes every field except
                    // ModifiedDateUTC.
                    Entity.DocketPrinterSubCategoryConfiguration result = new Entity.DocketPrinterSubCategoryConfiguration()
                    {
                        ID = docketprintersubcategoryconfiguration.ID,
                        CategoryID = docketprintersubcategoryconfiguration.CategoryID,
                        CreatedDate = docketprintersubcategoryconfiguration.CreatedDate,
                        LastUpdated = docketprintersubcategoryconfiguration.LastUpdated,
                        ConfigurationID = docketprintersubcategoryconfiguration.ConfigurationID,
                        SubCategoryName = docketprintersubcategoryconfiguration.SubCategoryName,
                    };
                    return result;
                }
                catch (Exception)
                {
                    // Disposing the scope without completing it undoes the insert and its log, and
                    // null tells the caller nothing was added.
                    if (scope != null) scope.Dispose();
                    return null;
                }
            }
        }

        #region ACCOUNT TYPE -- PRODUCT MASTER CATEGORY & PRODUCT GROUP 

        ///<summary>
        /// Update the zero account type text value and descriptions
        /// by <paramref name="olddesc"/> and <paramref name="newdesc"/> as filtering options and updating information
        /// </summary>
        public void UpdateAccCat0Descriptions(string olddesc, string newdesc)
        {
            // Renames a master category text across product groups, master category rows and
            // account types. Both arguments are trimmed before use, so an olddesc of " Drinks " is
            // compared as "Drinks" and rows get the trimmed newdesc.
            var db = ClientContext;
            IEnumerable<RefProductGroup> groups = db.RefProductGroups.Where(f => f.Cat0 == olddesc.Trim()).ToList();
            foreach (RefProductGroup entry in groups)
            {
                entry.Cat0 = newdesc.Trim();
            }
            // Each table is saved by its own SubmitChanges, with no TransactionScope around them,
            // so an exception partway through leaves the tables already saved renamed.
            db.SubmitChanges();

            IEnumerable<AccCat0> masters = db.AccCat0.Where(a => a.Description == olddesc.Trim()).ToList();
            foreach (AccCat0 entry in masters)
            {
                entry.Description = newdesc.Trim();
                // Renaming a master category also resets its DateCreated to today's date, which
                // has no time part.
                entry.DateCreated = DateTime.Today;
            }
            db.SubmitChanges();

            // Account types are matched on Cat0, and each match gets LastModified set to today's
            // date.
            IEnumerable<AccTypeList> accountypes = ClientContext.AccTypeLists.Where(c => c.Cat0 == olddesc.Trim()).ToList();
            foreach (AccTypeList entry in accountypes)
            {
                entry.Cat0 = newdesc.Trim();
                entry.LastModified = DateTime.Today;
            }
            db.SubmitChanges();
        }

        /// <summary>
        /// Search Precount for Account Type, Master Category & Product Group Category Name
        /// </summary>
        /// <returns>count</returns>
        public int SearchAccCat0RefGroup(string description)
        {
            // Counts the uses of a master category text and, when there are none, deletes the
            // master category rows with that description. The result is the first non-zero count,
            // not a total: with 3 account types and 5 product groups it returns 3 and never counts
            // the groups.
            int result = 0;
            var db = ClientContext;
            // Account types are matched here on Cat0, as in UpdateAccCat0Descriptions.
            // A null description throws on Trim.
            result = db.AccTypeLists.Where(g => g.Cat0 == description.Trim()).Count();
            if (result == 0)
            {
                // Product groups are counted only when no account type uses the text.
                result = db.RefProductGroups.Where(r => r.Cat0 == description.Trim()).Count();
            }
            // Both counts were zero, so the unused master category rows are removed; any non-zero
            // count leaves AccCat0 untouched.
            if (result == 0)
            {
                IQueryable<AccCat0> toremove = db.AccCat0.Where(a => a.Description == description.Trim());
                // DeleteAllOnSubmit over the query removes every row that matches, and when none
                // match the submit has nothing to delete.
                db.AccCat0.DeleteAllOnSubmit(toremove);
                db.SubmitChanges();
            }
            // A return of 0 means the text was unused and its master category rows have now been
            // deleted.
            return result;
        }
        #endregion

        #region Resource Headers

        /// <summary>
        /// Builds one log line for a resource header from record id, name and description, each
        /// label followed by its value and the PaddingRightSpace3 setting. A null header throws; a
        /// null field prints as empty text.
        /// </summary>
        internal string ResourceHeaderLogDetails(TblResourceHeader resourceheader)
        {
            StringBuilder newData = new StringBuilder();
            newData.AppendFormat("Record id: {0} {1}", resourceheader.ResoruceHeaderID, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Resource Name: {0} {1}", resourceheader.ResourceHeaderName, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Resource Description: {0} {1}", resourceheader.ResourceHeaderDescription, GlobalEnumerationSettings.PaddingRightSpace3);
            return newData.ToString();
        }

        #endregion

        #region Resource Details

        /// <summary>
        /// Formats a resource as labelled id, category id, name and description segments, in that
        /// order, into one string, each ending with the PaddingRightSpace3 setting.
        /// </summary>
        internal string ResourceDetailsLogDetails(TblResource resourcedetails)
        {
            StringBuilder newData = new StringBuilder();
            newData.AppendFormat("Record id: {0} {1}", resourcedetails.ResourceID, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Resource Category id: {0} {1}", resourcedetails.ResourceCatID, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Resource Name: {0} {1}", resourcedetails.ResourceName, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Resource category  Description: {0} {1}", resourcedetails.ResourceDescription, GlobalEnumerationSettings.PaddingRightSpace3);
            return newData.ToString();
        }

        #endregion

        #region Product Master Category 

        /// <summary>
        /// Produces the log text for a master category row from its ID and Description; that
        /// Description is the same text renamed by UpdateAccCat0Descriptions.
        /// </summary>
        internal string MasterCategoryLogDetails(AccCat0 productmasterentry)
        {
            StringBuilder newData = new StringBuilder();
            newData.AppendFormat("Record id: {0} {1}", productmasterentry.ID, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Master Category name: {0} {1}", productmasterentry.Description, GlobalEnumerationSettings.PaddingRightSpace3);
            return newData.ToString();
        }

        #endregion

        #region Product Group Category 

        /// <summary>
        /// Produces the log text for a product group from GroupId, ProdGroup and Cat0, where Cat0
        /// holds the master category text.
        /// </summary>
        internal string ProductGroupLogDetails(RefProductGroup productgroup)
        {
            StringBuilder newData = new StringBuilder();
            newData.AppendFormat("Record id: {0} {1}", productgroup.GroupId, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Product Group Name: {0} {1}", productgroup.ProdGroup, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Master Category: {0} {1}", productgroup.Cat0, GlobalEnumerationSettings.PaddingRightSpace3);
            return newData.ToString();
        }


        #endregion

        #region Product Variant

        /// <summary>
        /// Produces the log text for a product variant; the value labelled Record id is the
        /// object's Code.
        /// </summary>
        internal string ProductVariantLogDetails(ProductPropertyCategoryList dbpropertysubcategoryobject)
        {
            StringBuilder newData = new StringBuilder();
            newData.AppendFormat("Record id: {0} {1}", dbpropertysubcategoryobject.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Category Name: {0} {1}", dbpropertysubcategoryobject.CategoryName, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Property Name: {0} {1}", dbpropertysubcategoryobject.PropertyName, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Property Parent Code: {0} {1}", dbpropertysubcategoryobject.PropertyParentCode, GlobalEnumerationSettings.PaddingRightSpace3);
            return newData.ToString();
        }

        #endregion

        #region Product Property Value

        /// <summary>
        /// Produces the log text for a property value from its Code and ShortName only.
        /// </summary>
        internal string ProductPropertyValueLogDetails(PropertyCategory currentPropertyValueObject)
        {
            StringBuilder newData = new StringBuilder();
            newData.AppendFormat("Record id: {0} {1}", currentPropertyValueObject.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Short Name: {0} {1}", currentPropertyValueObject.ShortName, GlobalEnumerationSettings.PaddingRightSpace3);
            return newData.ToString();
        }



        #endregion //Product Property Value

        #region Payment Method

        /// <summary>
        /// Produces the log text for a payment type from five fields in a fixed order: Code,
        /// PayType, Eftpos, SurchargeType and PaymentGroup.
        /// </summary>
        internal string PaymentMethodLogDetails(PayTypes paytype)
        {
            StringBuilder newData = new StringBuilder();
            newData.AppendFormat("Record id: {0} {1}", paytype.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Payment Type: {0} {1}", paytype.PayType, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("EFTPPOS Name : {0} {1}", paytype.Eftpos, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Surcharge Type: {0} {1}", paytype.SurchargeType, GlobalEnumerationSettings.PaddingRightSpace3);
            newData.AppendFormat("Payment Group: {0} {1}", paytype.PaymentGroup, GlobalEnumerationSettings.PaddingRightSpace3);

            // The segments are joined without line breaks, so the whole payment type is logged as
            // one line.
            return newData.ToString();
        }
        #endregion //Payment Method
    }
}
