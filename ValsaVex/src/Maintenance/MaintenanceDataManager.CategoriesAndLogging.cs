/*
 * Lists, adds and deletes product groups and master categories through ClientContext, and builds
 * or writes the delete-summary and activity-log rows that go with those changes. The two larger
 * deletes run inside a TransactionScope. Their row deletes, summary rows and LogFile rows are each
 * saved with SubmitChanges, and they commit together only when Complete is reached. The logging
 * helpers turn enum values or UserLogActivity items into LogFile rows. Some only build and return
 * the rows, and others also insert and submit them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;
using ValsaVex.LogActivities;
using ValsaVex.Booking;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security;
using ValsaVex.Security.Data;
using System.Linq.Expressions;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        public List<ProductGroupScreenDisplay> ListProductDisplayCategorys()
        {
            // The product groups are grouped on ProdGroup, Cat0 and GST, so each distinct triple
            // gives one display row. For example, two rows of "Beer", "Drinks", 10 collapse into
            // one entry shown as "Beer (Drinks)" with GST 10.
            var productidgroup = ClientContext.RefProductGroups;

            var prodgroupsList = productidgroup.GroupBy(k => new { k.ProdGroup, k.Cat0, k.GST })
                .Select(groupdisplaylist => new ProductGroupScreenDisplay
                {
                    ProductGroup = groupdisplaylist.Key.ProdGroup,
                    DisplayDescription = CombineGroupAndMasterCategory(groupdisplaylist.Key.ProdGroup, groupdisplaylist.Key.Cat0),
                    GSTValue = groupdisplaylist.Key.GST
                }).ToList();

            // ToList never yields null, so in practice only the count matters here; callers get
            // null rather than an empty list when no groups exist.
            if (prodgroupsList != null && prodgroupsList.Count() > 0)
            {
                return prodgroupsList;
            }

            return null;
        }

        /// <summary>
        /// combine group and master category
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="masterCategoryName"></param>
        /// <returns></returns>
        private string CombineGroupAndMasterCategory(string groupName, string masterCategoryName)
        {
            // A master category that is null, empty or whitespace is left out. ("Beer", "Drinks")
            // gives "Beer (Drinks)" and ("Beer", " ") gives "Beer".
            if (!string.IsNullOrWhiteSpace(masterCategoryName))
            {
                return $"{groupName} ({masterCategoryName})";
            }

            return groupName;
        }

        public RefProductGroup AddProductGroupInformation(RefProductGroup productGroupInfo)
        {
            var clientcontext = ClientContext;
            // A new entity is filled from the listed fields of the argument, and that new object,
            // not the argument, is inserted and returned. Any field not copied here is not saved.
            var prodGroup = new RefProductGroup
            {
                ProdGroup = productGroupInfo.ProdGroup,
                Cat0 = productGroupInfo.Cat0,
                GST = productGroupInfo.GST,
                AccountRef = productGroupInfo.AccountRef,
                Colour = productGroupInfo.Colour,
                EpayEnabled = productGroupInfo.EpayEnabled,
                EpayGiftCardEnabled = productGroupInfo.EpayGiftCardEnabled,
                GiftCardEnabled = productGroupInfo.GiftCardEnabled,
                IsBundle = productGroupInfo.IsBundle,
                SpeedButtonRegion = productGroupInfo.SpeedButtonRegion
            };

            // Any failure in the insert or submit is caught and reported only as a null return.
            try
            {
                clientcontext.RefProductGroups.InsertOnSubmit(prodGroup); clientcontext.SubmitChanges();
            }
            catch
            {
                return null;
            }

            return prodGroup;
        }

        public int GetAccCat0CountByDescriptionOnRelation(string description)
        {
            // Both sides are lowercased, so the match ignores case: "Drinks" counts rows whose
            // Cat0 is "DRINKS" or "drinks".
            return
                ClientContext.AccTypeLists.Count(o => o.Cat0.ToLower() == description.ToLower());
        }

        public AccCat0 DeleteCatZeroByDescription(string description)
        {
            var clientcontext = ClientContext;

            AccCat0 accCat0Item = null;
            // Every submit in this block is part of one transaction scope. Leaving the scope
            // without Complete, either through an early return or an exception, rolls back all
            // group deletes, category deletes and log rows made so far.
            using (var transaction = new TransactionScope())
            {

                // The category lookup gets the lowercased description, while the group lookup on
                // the next line gets the description as given. SingleOrDefault throws if more than
                // one category matches, and that exception leaves the scope uncommitted.
                accCat0Item = clientcontext.AccCat0.SingleOrDefault(AccCat0Predicate.IsCategoryAvailable(description.ToLower()));
                var refProdGroupError = clientcontext.RefProductGroups.Where(RefProductGroupPredicate.IsCatZeroExists(description)).ToList();

                var isgroupAvailable = refProdGroupError != null && refProdGroupError.Count > 0;
                var iscatLZeroAvailable = accCat0Item != null && accCat0Item.ID > 0;

                // Product groups that use the category are deleted before the category itself.
                if (isgroupAvailable)
                {
                    try
                    {
                        clientcontext.RefProductGroups.DeleteAllOnSubmit(refProdGroupError);
                        clientcontext.SubmitChanges();

                        if (refProdGroupError != null && refProdGroupError.Count > 0)
                        {
                            // Each deleted group gets a delete-summary row tagged
                            // ProductItemGroup. They are saved only when the summary list is
                            // non-empty.
                            var fielddeletable = refProdGroupError.LogDeletedSummary(GlobalEnumerationSettings.DeleteTableLogAction.ProductItemGroup);
                            if (fielddeletable != null && fielddeletable.Count > 0)
                            {
                                clientcontext.DeleteLogEntryDataSummary.InsertAllOnSubmit(fielddeletable);
                                clientcontext.SubmitChanges();
                            }

                            // One activity entry is built per deleted group, carrying the
                            // DeleteProductGroup action, the Delete reason, superuserid and the
                            // user name and branch code, with null or blank values replaced by
                            // empty strings. The entries are then converted to LogFile rows on the
                            // next step.
                            List<UserLogActivity> refproductgroupgroupingsummarylog = refProdGroupError.ProductRefGroupDetailLog(ValsaVex.Security.LogAction.DeleteProductGroup, !string.IsNullOrWhiteSpace(UserName) ? UserName : string.Empty, GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(), superuserid, !string.IsNullOrWhiteSpace(BranchCode) ? BranchCode : string.Empty);
                            if (refproductgroupgroupingsummarylog != null && refproductgroupgroupingsummarylog.Count > 0)
                            {
                                var logsList = refproductgroupgroupingsummarylog.LogFileListByUserActivityList();
                                if (logsList != null && logsList.Count > 0)
                                {
                                    clientcontext.LogFiles.InsertAllOnSubmit(logsList);
                                    clientcontext.SubmitChanges();
                                }
                            }
                        }

                    }
                    catch (Exception)
                    {
                        // Disposing without Complete rolls back the group deletes and any log rows
                        // already submitted, and the caller sees null.
                        transaction.Dispose();
                        return null;
                    }
                }


                // This step runs only when a category row with a positive ID was found. It can run
                // whether or not any groups were deleted above.
                if (iscatLZeroAvailable)
                {
                    try
                    {
                        clientcontext.AccCat0.DeleteOnSubmit(accCat0Item);
                        clientcontext.SubmitChanges();

                        // The summary row records the deleted category's ID under MasterCategory;
                        // the log entry below uses the screen name, user name, branch and
                        // superuserid, with blank values replaced by empty strings.
                        DeleteLogEntryDataSummary deleteactionobjectid = LogActivityExtension.LogDeleteSummary(accCat0Item.ID, GlobalEnumerationSettings.DeleteTableLogAction.MasterCategory);
                        if (deleteactionobjectid != null)
                        {
                            clientcontext.DeleteLogEntryDataSummary.InsertOnSubmit(deleteactionobjectid);
                            clientcontext.SubmitChanges();
                        }

                        var mastercatergorylogdetails = accCat0Item.MasterCategoryLogDetails();
                        var logfilesentry = LogActivityExtension.LogEntryAction(ValsaVex.Security.LogAction.DeleteMasterCategory,
                        !string.IsNullOrWhiteSpace(ScreenName) ? ScreenName : string.Empty, mastercatergorylogdetails, GlobalEnumerationSettings.GlobalReasonType.Delete,
                         !string.IsNullOrEmpty(UserName) ? UserName : string.Empty, !string.IsNullOrWhiteSpace(BranchCode) ? BranchCode : string.Empty, !string.IsNullOrWhiteSpace(superuserid) ? superuserid : string.Empty);

                        if (logfilesentry != null)
                        {
                            clientcontext.LogFiles.InsertOnSubmit(logfilesentry);
                            clientcontext.SubmitChanges();
                        }
                    }
                    catch (Exception)
                    {
                        transaction.Dispose(); return null;
                    }
                }

                try
                {
                    // Complete lets the scope commit when the using block disposes it. The
                    // returned item is null when no category matched, even if matching groups were
                    // deleted and committed.
                    transaction.Complete();
                    return accCat0Item;
                }
                catch (Exception)
                {
                    transaction.Dispose();
                    return null;
                }
            }
        }

        public AccCat0 DeleteCatZeroByRecordId(int recordid)
        {
            var clientcontext = ClientContext;

            // Unlike the delete by description, this path uses no transaction and writes no
            // summary or log rows. It returns the deleted entity, or null when no row has the
            // given ID.
            var accCat0Item = clientcontext.AccCat0.SingleOrDefault(o => o.ID == recordid);
            if (accCat0Item != null)
            {
                clientcontext.AccCat0.DeleteOnSubmit(accCat0Item);
                clientcontext.SubmitChanges();
                return accCat0Item;
            }

            return null;
        }

        /// <summary>
        /// inventory summary delete data summary
        /// </summary>
        /// <param name="recordnumber"></param>
        /// <param name="tableNameType"></param>
        public void LogDeleteSummary(int recordnumber, GlobalEnumerationSettings.DeleteTableLogAction tableNameType)
        {
            // Writes one summary row with Code 0, the given record number, the table name derived
            // from the enum, and the local time.
            var clientcontext = ClientContext;

            // Any exception from the insert or submit is caught and dropped, so the method returns
            // normally either way.
            try
            {
                clientcontext.DeleteLogEntryDataSummary.InsertOnSubmit(new DeleteLogEntryDataSummary()
                {
                    Code = 0,
                    RecordNumber = recordnumber,
                    DeletedObjectName = tableNameType.LogEntryTableName(),
                    ActionDate = DateTime.Now
                });

                clientcontext.SubmitChanges(); 
            }
            catch (Exception)
            {

            }
        }

        public LogFile LogEntryAction(LogAction action, GlobalEnumerationSettings.ScreenType screenname, string details, string reason ,string username)
        {
            // Enum names are passed through SeparateCamelCase with a space before they are stored
            // in Action and Screen.
            var actionstring = Enum.GetName(typeof(LogAction), action).SeparateCamelCase(" ");
            var screenstring = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screenname).SeparateCamelCase(" ");
            var isuserasssigned = !string.IsNullOrWhiteSpace(username);

            // The row is only built and returned, not inserted. The caller must add it to the
            // context and submit it. Details must not be null, since Trim is called on it.
            var logfile = new LogFile
            {
                Action = actionstring,
                Screen = screenstring,
                Details = details.Trim(),
                Reason = reason,
                EntryDate = DateTime.Now,
                User = string.Empty,
                Branch = string.Empty
            };

            // A non-blank user name is copied to User, and Branch stays empty in both branches.
            if (isuserasssigned)
            {
                logfile.User = username;
                logfile.Branch = string.Empty;
            }

            return logfile;
        }

        /// <summary>
        /// log entry action on all touch of screens
        /// </summary>
        /// <param name="action"></param>
        /// <param name="details"></param>
        public void LogEntry(LogAction action, GlobalEnumerationSettings.ScreenType screenname, string details, string reason, string username)
        {
            var clientcontext = ClientContext;

            // The row is built the same way as in LogEntryAction, and this method then inserts and
            // submits it itself.
            var actionstring = Enum.GetName(typeof(LogAction), action).SeparateCamelCase(" ");
            var screenstring = Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screenname).SeparateCamelCase(" ");
            var isuserasssigned = !string.IsNullOrWhiteSpace(username);

            var logfile = new LogFile
            {
                Action = actionstring,
                Screen = screenstring,
                Details = details.Trim(),
                Reason = reason,
                EntryDate = DateTime.Now,
                User = string.Empty,
                Branch = string.Empty
            };

            if (isuserasssigned)
            {
                logfile.User = username;
                logfile.Branch = string.Empty;
            }

            try
            {
                clientcontext.LogFiles.InsertOnSubmit(logfile);
                clientcontext.SubmitChanges();
            }
            catch (Exception ex)
            {
                var errorstring = new FormatException(" LogSingleAction =>" + ex.Message);
            }
        }

        /// <summary>
        /// delete log sumamry add
        /// </summary>
        /// <param name="resourcelist"></param>
        /// <param name="deleteaction"></param>
        /// <returns></returns>
        public List<DeleteLogEntryDataSummary> DeleteSummaryLogDataSummary(List<TblResource> resourcelist, GlobalEnumerationSettings.DeleteTableLogAction deleteaction)
        {
            var deletesummarylogfilelist = new List<DeleteLogEntryDataSummary>();

            // Each resource gives one summary row with RecordNumber set to its ResourceID and both
            // local and UTC action times. An empty list gives an empty result, and nothing is
            // submitted here.
            deletesummarylogfilelist.AddRange(resourcelist.Select(
                     dli => new DeleteLogEntryDataSummary
                     {
                         Code = 0,
                         RecordNumber = dli.ResourceID,
                         DeletedObjectName = deleteaction.LogEntryTableName(),
                         ActionDate = DateTime.Now,
                         ActionDateUTC = DateTime.UtcNow
                     }));

            return deletesummarylogfilelist;
        }
        /// <summary>
        /// add log entry data seeds
        /// </summary>
        /// <param name="userlogactivitylist"></param>
        public List<LogFile> LogEntryListAddAction(List<UserLogActivity> userlogactivitylist)
        {
            var logfileslist = new List<LogFile>();
            // Each activity maps one to one onto a LogFile stamped with the current local time.
            // The list is returned unsaved, for the caller to insert.
            logfileslist.AddRange(userlogactivitylist.Select(lgs => new LogFile()
            {
                User = lgs.UserName,
                Branch = lgs.BranchCode,
                Details = lgs.Details,
                EntryDate = DateTime.Now,
                Reason = lgs.Reason,
                Screen = lgs.ScreenName,
                Action = lgs.Action
            }).ToList());
            return logfileslist;
        }

        public bool LogEntryAdd(UserLogActivity userlogactivity)
        {
            var clientcontext = ClientContext;

            var logfile = new LogFile
            {
                User = userlogactivity.UserName,
                Branch = userlogactivity.BranchCode,
                Details = userlogactivity.Details,
                EntryDate = DateTime.Now,
                Reason = userlogactivity.Reason,
                Screen = userlogactivity.ScreenName,
                Action = userlogactivity.Action
            };

            // Returns true only after SubmitChanges succeeds, and false on any exception.
            try
            {
                clientcontext.LogFiles.InsertOnSubmit(logfile);
                clientcontext.SubmitChanges();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void LogEntryListAdd(List<UserLogActivity> userlogactivitylist)
        {
            var clientcontext = ClientContext;

            var logfileslist = new List<LogFile>();

            logfileslist.AddRange(userlogactivitylist.Select(lgs => new LogFile()
            {
                User = lgs.UserName,
                Branch = lgs.BranchCode,
                Details = lgs.Details,
                EntryDate = DateTime.Now,
                Reason = lgs.Reason,
                Screen = lgs.ScreenName,
                Action = lgs.Action
            }).ToList());

            // An empty input list skips the database entirely.
            if (logfileslist != null && logfileslist.Count > 0)
            {
                try
                {
                    clientcontext.LogFiles.InsertAllOnSubmit(logfileslist);
                    clientcontext.SubmitChanges();
                }
                catch (Exception ex)
                {
                    // Failures are rethrown as ApplicationException carrying only the original
                    // message.
                    throw new ApplicationException(ex.Message);
                }
            }
        }
        public bool DeleteProductGroupEntity(RefProductGroup productgroup)
        {
            bool isdeleteOn = false;

            // A null argument throws before any transaction is opened.
            if (productgroup == null)
            {
                throw new Exception("object cant be null");
            }

            // The group delete, its summary and log rows, and the unlinking of AccTypeLists rows
            // all commit together only when Complete below is reached.
            using (var transaction = new TransactionScope())
            { 
                var clientcontext = ClientContext;

                // The group is looked up by GroupId only; other fields of the argument are
                // ignored.
                var prodgroup = clientcontext.RefProductGroups.SingleOrDefault(o => o.GroupId == productgroup.GroupId);

                string groupname = string.Empty;
                // The trimmed group name is kept before deletion because it is used below to find
                // the AccTypeLists rows that refer to this group.
                if (prodgroup != null && prodgroup.GroupId > 0)
                {
                    //table deletion
                    groupname = prodgroup.ProdGroup.Trim();
                    clientcontext.RefProductGroups.DeleteOnSubmit(prodgroup);
                    clientcontext.SubmitChanges();

                    // Failures while writing the summary or log rows are swallowed, so they do not
                    // stop the unlinking below or the commit. The log row is attributed to user
                    // "Api" on the ProductMaintenance screen.
                    try
                    {
                        var deleteactionobjectid = LogActivityExtension.LogDeleteSummary(prodgroup.GroupId, GlobalEnumerationSettings.DeleteTableLogAction.ProductGroup);
                        if (deleteactionobjectid != null)
                        {
                            clientcontext.DeleteLogEntryDataSummary.InsertOnSubmit(deleteactionobjectid);
                            clientcontext.SubmitChanges();
                        }

                        var prodctgrouplogdetails = ProductGroupLogDetails(prodgroup);
                        var logfilesentry = LogEntryAction(ValsaVex.Security.LogAction.DeleteProductGroup,
                           GlobalEnumerationSettings.ScreenType.ProductMaintenance, prodctgrouplogdetails, "Delete", "Api");

                        if (logfilesentry != null)
                        {
                            clientcontext.LogFiles.InsertOnSubmit(logfilesentry);
                            clientcontext.SubmitChanges();
                        }
                    }
                    catch { }
                }

                //update the table AccTypeLists 
                var accproductid = clientcontext.AccTypeLists.Where(k => k.ProdGroupId.ToLower() == groupname.ToLower()).ToList();
                // When no group was found, groupname is still empty and this guard skips the
                // update. The method then returns false without changing any rows.
                if (prodgroup != null && prodgroup.GroupId > 0 && accproductid != null && accproductid.Any())
                {
                    // Every AccTypeLists row whose ProdGroupId matches the deleted group's name,
                    // ignoring case, has its Cat0 and ProdGroupId cleared and LastModified set.
                    // Each row is submitted separately, inside the same transaction.
                    foreach (var accobj in accproductid)
                    {
                        accobj.Cat0 = null;
                        accobj.ProdGroupId = null;
                        accobj.LastModified = DateTime.Now;
                        clientcontext.SubmitChanges();
                    }
                }

                //completed transaction
                transaction.Complete();
                // True only after Complete has run and a group was deleted. A lookup, delete or
                // unlink failure throws instead of returning false.
                isdeleteOn = prodgroup != null && prodgroup.GroupId > 0;
            }            
            return isdeleteOn;
        }
    }
}
