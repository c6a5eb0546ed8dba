/*
 * Reads and edits booking resource headers and the resource items under them, through the LINQ to
 * SQL context ClientContext inherited from DataManager. An item belongs to a header when its
 * ResourceCatID equals the header's ResoruceHeaderID, and every join and header-scoped filter here
 * relies on that link. Queries return lists, single rows or flags. Create, edit and delete methods
 * call SubmitChanges, then write LogFiles rows (and, for deletes, DeleteLogEntryDataSummary rows),
 * using "Api" as the user name when the base username is blank. Some of these methods run inside a
 * TransactionScope that is completed only on success; the others commit each SubmitChanges on its
 * own.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using ValsaVex.Booking.Data;
using System.Transactions;
using ValsaVex.Db;
using ValsaVex.Security.Data;
using ValsaVex.LogActivities;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Maintenance;
using ValsaVex.Maintenance.Data;


namespace ValsaVex.Booking
{
    /// <summary>
    /// Data access for booking headers and resource items, adding a MaintenanceDataManager used to
    /// build delete summaries.
    /// </summary>
    class BookingDataManager : DataManager
    {
        /// <summary>
        /// Created in every constructor and read only by DeleteResourceItembyHeaderNameandItemName
        /// to turn deleted items into DeleteLogEntryDataSummary rows.
        /// </summary>
        private ValsaVex.Maintenance.MaintenanceDataManager maintenancedatamanager;

        /// <summary>
        /// Passes only the user name to the base and builds the maintenance manager with its
        /// parameterless constructor.
        /// </summary>
        public BookingDataManager(string username)
            : base(username)
        {
            maintenancedatamanager = new ValsaVex.Maintenance.MaintenanceDataManager();
        }

        /// <summary>
        /// Hands the same user, branch, screen and super user values to both the base and the
        /// maintenance manager.
        /// </summary>
        public BookingDataManager(string username, string branchcode, string screenname, string superuserid)
            : base(username, branchcode, screenname, superuserid)
        {
            maintenancedatamanager = new ValsaVex.Maintenance.MaintenanceDataManager(username, branchcode, screenname, superuserid);
        }

        /// <summary>
        /// Uses the base's parameterless constructor, so username may be blank and log entries then
        /// fall back to "Api".
        /// </summary>
        public BookingDataManager()
        {
            maintenancedatamanager = new ValsaVex.Maintenance.MaintenanceDataManager();
        }

        /// <summary>
        /// Returns every header sorted by ascending ResoruceHeaderID.
        /// </summary>
        public List<TblResourceHeader> GetAllResourceHeaders()
        {
            return (from a in ClientContext.BookingHeader
                    orderby a.ResoruceHeaderID
                    select a).ToList();
        }

        public List<TblResource> GetAllResourceList()
        {
            return ClientContext.BookingResource.ToList();
        }

        /// <summary>
        /// Only the argument is trimmed; stored names are compared as they are. An empty list means
        /// no match.
        /// </summary>
        public List<TblResourceHeader> GetResourceHeaderByName(string resourceheadwername)
        {
            return (from m in ClientContext.BookingHeader
                    where m.ResourceHeaderName == resourceheadwername.Trim()
                    select m).ToList();
        }

        /// <summary>
        /// SingleOrDefault returns null when no header has the id and throws when more than one
        /// does. The null test below returns the same value either way.
        /// </summary>
        public TblResourceHeader GetResourceHeaderByHeaderId(int headerid)
        {
            TblResourceHeader resourceheader = null;
            resourceheader = (from i in ClientContext.BookingHeader
                              where i.ResoruceHeaderID == headerid
                              select i).SingleOrDefault();
            if (resourceheader != null)
            {
                return resourceheader;
            }
            return null;
        }

        /// <summary>
        /// Contains on a local list becomes an IN filter. Each header comes back once even if its
        /// id appears several times in the list.
        /// </summary>
        public List<TblResourceHeader> getResourceHeaderByHeaderIdValues(List<int> headeridvalues)
        {
            return (from i in ClientContext.BookingHeader
                    where headeridvalues.Contains(i.ResoruceHeaderID)
                    select i).ToList();
        }

        /// <summary>
        /// Case-insensitive, untrimmed check: "ROOM" finds a stored "Room", but " Room" does not.
        /// </summary>
        public bool CheckForResourceHeaderName(string resourceheaderName)
        {
            int count = ClientContext.BookingHeader.Where(o => o.ResourceHeaderName.ToLower() == resourceheaderName.ToLower()).Count();

            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Trims the argument but not the stored names, and matches items under every header.
        /// </summary>
        public List<TblResource> GetResourceByName(string resourcename)
        {
            return (from t in ClientContext.BookingResource
                    where t.ResourceName == resourcename.Trim()
                    select t).ToList();
        }

        /// <summary>
        /// Gives the same result as GetResourceListByHeaderId, because the category id is the
        /// owning header's id.
        /// </summary>
        public List<TblResource> GetResourceByResourceCategoryID(int categoryid)
        {
            return (from t in ClientContext.BookingResource
                    where t.ResourceCatID == categoryid
                    select t).ToList();
        }

        /// <summary>
        /// The join ties each item to its header by ResourceCatID. The exact,
        /// case-sensitive-as-written name filter selects the header, and only the items are
        /// returned.
        /// </summary>
        public List<TblResource> GetResourceListbyHeaderName(string resourceheadername)
        {
            var reslistitems = (from e in ClientContext.BookingResource
                                join d in ClientContext.BookingHeader
                                on e.ResourceCatID equals d.ResoruceHeaderID
                                where (d.ResourceHeaderName == resourceheadername)
                                select e).ToList();
            return reslistitems;

        }

        public List<TblResource> GetResourceListByHeaderId(int headerid)
        {
            return (from i in ClientContext.BookingResource
                    where i.ResourceCatID == headerid
                    select i).ToList();
        }

        /// <summary>
        /// Both strings must parse as integers. The first selects the header and the second the
        /// item id. For header "Room" and item "A" the result is "Room(A)". It returns an empty
        /// string when nothing matches, or when the item belongs to a different header.
        /// </summary>
        public string GetBookingAssociationByResourceTypeIdAndResourceCategoryId(string resourceTypeId, string resourceCategoryId)
        {
            string resourceTypeCategory = string.Empty;
            var list = (from trheader in ClientContext.BookingHeader
                        join trresource in ClientContext.BookingResource on trheader.ResoruceHeaderID equals trresource.ResourceCatID
                        where trheader.ResoruceHeaderID == int.Parse(resourceTypeId) && trresource.ResourceID == int.Parse(resourceCategoryId)
                        select new
                        {
                            CompleteName = trheader.ResourceHeaderName + "(" + trresource.ResourceName + ")",
                        });
            // The loop keeps the last match. Since ResourceID is expected to pick one row, this is
            // normally the only one.
            foreach (var a in list)
            {
                resourceTypeCategory = a.CompleteName;
            }
            return resourceTypeCategory;
        }

        /// <summary>
        /// Inserts the given header and a ResourceAdd log entry in one transaction. It returns the
        /// same instance, now holding its stored id, or null if anything throws.
        /// </summary>
        public TblResourceHeader CreateResourceHeader(TblResourceHeader resourceHeader)
        {
            CpContext cpcontext = ClientContext;
            TblResourceHeader resourceheader = resourceHeader;
            using (TransactionScope ts = new TransactionScope())
            {
                try
                {
                    // Only ModifiedDateUTC is stamped here. CreatedDate and LastUpdated keep
                    // whatever the caller set.
                    resourceheader.ModifiedDateUTC = DateTime.UtcNow;
                    cpcontext.BookingHeader.InsertOnSubmit(resourceheader);
                    // This first SubmitChanges must run before the log is built so that
                    // ResoruceHeaderID is filled in. The check below depends on it being above
                    // zero.
                    cpcontext.SubmitChanges();
                    ValsaVex.Security.Data.LogFile usr = LogActivityExtension.LogEntryAction(Security.LogAction.ResourceAdd,
                                                                                  ValsaVex.Tool.GlobalEnumeration.GlobalEnumerationSettings.ScreenType.Sales,
                                                                                  LogActivityExtension.ResourceHeaderLogDetails(resourceheader),
                                                                                  GlobalEnumerationSettings.GlobalReasonType.Add,
                                                                                  (!string.IsNullOrWhiteSpace(username) ? username : "Api"),
                                                                                  "",
                                                                                  "");
                    // The log row is written only when a log was produced and the insert yielded a
                    // positive id. Otherwise the header still commits without a log.
                    if ((usr != null) && (resourceheader.ResoruceHeaderID > 0))
                    {
                        cpcontext.LogFiles.InsertOnSubmit(usr);
                        cpcontext.SubmitChanges();
                    }
                    // Without Complete the scope rolls back on dispose, so both the header and the
                    // log insert would be undone.
                    ts.Complete();
                    return resourceheader;
                }
                catch (Exception)
                {
                    // Returning without Complete leaves the transaction uncommitted, so neither
                    // row persists.
                    ts.Dispose();
                    return null;
                }
            }
        }

        /// <summary>
        /// Imports headers with their items. Each header is found by trimmed, case-insensitive name
        /// or created if missing, and every supplied item is inserted under it. It then returns the
        /// stored state of all touched headers. There is no transaction, so rows saved before an
        /// exception stay saved. It returns null when no header id was collected.
        /// </summary>
        public ValsaVex.Booking.DataModel.ResourceAssociation AddListOfResourceAssociated(List<ValsaVex.Booking.DataModel.ResourceAssociation> listofresourceAssociate)
        {
            CpContext cpcontext = ClientContext;
            List<int> headeridlist = new List<int>();
            ValsaVex.Booking.DataModel.ResourceAssociation resourceassociationmodel = new ValsaVex.Booking.DataModel.ResourceAssociation();
            resourceassociationmodel._associationlist = new List<ValsaVex.Booking.DataModel.BookingAssociation>();
            foreach (var resourceitems in listofresourceAssociate)
            {
                foreach (var resinfosingleItem in resourceitems._associationlist)
                {
                    // SingleOrDefault throws if two stored headers differ only in case. The
                    // incoming name is trimmed but the stored one is not.
                    var headeritemnew = cpcontext.BookingHeader.SingleOrDefault(i => i.ResourceHeaderName.ToLower() == resinfosingleItem._resourceheader.ResourceHeaderName.ToLower().Trim());
                    if (headeritemnew == null)
                    {
                        // Description and colour are trimmed too, so null values there throw.
                        TblResourceHeader addeditemheader = new TblResourceHeader
                        {
                            ResourceHeaderName = resinfosingleItem._resourceheader.ResourceHeaderName.Trim(),
                            ResourceHeaderDescription = resinfosingleItem._resourceheader.ResourceHeaderDescription.Trim(),
                            ResourceColour = resinfosingleItem._resourceheader.ResourceColour.Trim(),
                            CreatedDate = DateTime.Now,
                            LastUpdated = DateTime.Now,
                            ModifiedDateUTC = DateTime.UtcNow
                        };
                        headeritemnew = addeditemheader;
                    }
                    // An id of 0 marks the header as newly built. An existing header is never
                    // re-inserted, and new items are simply added to it.
                    if (headeritemnew.ResoruceHeaderID == 0)
                    {
                        cpcontext.BookingHeader.InsertOnSubmit(headeritemnew);
                        // Saving now is what gives the new header its ResoruceHeaderID, which the
                        // items below need as their ResourceCatID.
                        cpcontext.SubmitChanges();
                    }
                    if (headeritemnew.ResoruceHeaderID > 0)
                    {
                        var resourslist = resinfosingleItem._resourcelist;
                        List<TblResource> addresourcelist = new List<TblResource>();
                        // Items are always inserted, with no check for names that already exist
                        // under the header. Importing the same list twice doubles the items.
                        foreach (var resitems in resourslist)
                        {
                            addresourcelist.Add(new TblResource
                            {
                                ResourceCatID = headeritemnew.ResoruceHeaderID,
                                ResourceDescription = resitems.ResourceDescription.Trim(),
                                ResourceName = resitems.ResourceName.Trim(),
                                CreatedDate = DateTime.Now,
                                LastUpdated = DateTime.Now,
                                ModifiedDateUTC = DateTime.UtcNow
                            });
                        }
                        if (addresourcelist.Count > 0)
                        {
                            cpcontext.BookingResource.InsertAllOnSubmit(addresourcelist);
                            cpcontext.SubmitChanges();
                        }
                        // A header listed twice in the input is added twice here. The Contains
                        // lookup later still returns it once.
                        headeridlist.Add(headeritemnew.ResoruceHeaderID);
                    }
                }
            }
            if (headeridlist.Count > 0)
            {
                // Reloads headers from the store so the result reflects saved state rather than
                // the input objects.
                var listheaderitems = getResourceHeaderByHeaderIdValues(headeridlist);
                if (listheaderitems.Count > 0)
                {
                    foreach (ValsaVex.Booking.Data.TblResourceHeader iref in listheaderitems)
                    {
                        ValsaVex.Booking.DataModel.BookingAssociation bookingassociation = new ValsaVex.Booking.DataModel.BookingAssociation();
                        // Copies the header's fields into a new object instead of returning the
                        // tracked entity. ModifiedDateUTC is not copied.
                        bookingassociation._resourceheader = new TblResourceHeader
                        {
                            ResoruceHeaderID = iref.ResoruceHeaderID,
                            ResourceHeaderName = iref.ResourceHeaderName,
                            ResourceHeaderDescription = iref.ResourceHeaderDescription,
                            ResourceColour = iref.ResourceColour,
                            CreatedDate = iref.CreatedDate,
                            LastUpdated = iref.LastUpdated,
                        };
                        bookingassociation._resourcelist = new List<TblResource>();
                        // The returned list holds all items under the header, not only those just
                        // added. Headers with no items are left out of the result.
                        var resourcelistitems = GetResourceListByHeaderId(iref.ResoruceHeaderID);
                        if (resourcelistitems.Count > 0)
                        {
                            bookingassociation._resourcelist.AddRange(resourcelistitems);
                            resourceassociationmodel._associationlist.Add(bookingassociation);
                        }
                    }
                }
                return resourceassociationmodel;
            }
            return null;
        }

        /// <summary>
        /// Combines the two BookingPredicate filters. It returns null when no item matches and
        /// throws when more than one does.
        /// </summary>
        public TblResource GetResourceheaderidAndResourceCategoryName(int vresourceheaderid, string vresourcecategoryname)
        {
            CpContext cpcontext = ClientContext;
            var resource = (from resec in cpcontext.BookingResource.Where(BookingPredicate.HeaderId(vresourceheaderid)).Where(BookingPredicate.IsCatNameExists(vresourcecategoryname))
                            select resec).SingleOrDefault();
            if (resource != null)
            {
                return resource;
            }
            return null;
        }

        /// <summary>
        /// The return value is inverted from the name: true when no item with this header name and
        /// item name exists (trimmed, case-insensitive), false when one does.
        /// </summary>
        public bool CheckForResourceItemByHeaderandItemName(string resourceheadername, string resourceitemname)
        {
            CpContext cpcontext = ClientContext;
            // The anonymous projection is materialised with ToList and then projected again in
            // memory. Only the count of that result is used.
            var listofitems = (from rsheader in cpcontext.BookingHeader
                               join resource in cpcontext.BookingResource
                               on rsheader.ResoruceHeaderID equals resource.ResourceCatID
                               where (rsheader.ResourceHeaderName.ToLower() == resourceheadername.Trim().ToLower())
                               && (resource.ResourceName.ToLower() == resourceitemname.Trim().ToLower())
                               select new
                               {
                                   rsheader,
                                   resource
                               }).ToList().Select(r => new
                               {
                                   r.rsheader,
                                   r.resource
                               });
            if (listofitems.Count() > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the input names that have no stored header, compared case-insensitively. With
        /// "Room" stored and input ["ROOM", "Desk"], the result is ["Desk"]. When the header table
        /// is empty it returns null, not every name, so callers must handle null.
        /// </summary>
        public IList<string> CheckForResourceHeaderNameList(List<string> namelistforcheckings)
        {
            CpContext cpcontext = ClientContext;
            IList<string> listofnotexistingname = new List<string>();
            var namelist = (from o in cpcontext.BookingHeader
                            select o.ResourceHeaderName.ToLower()).Distinct().ToList();

            if (namelist.Count > 0)
            {
                foreach (var item in namelistforcheckings)
                {
                    if (!namelist.Contains(item.ToLower()))
                    {
                        listofnotexistingname.Add(item);
                    }
                }
                return listofnotexistingname;
            }
            return null;
        }

        /// <summary>
        /// Deletes every item whose trimmed name matches under a header with the matching trimmed
        /// name. It writes delete summaries and user log rows in the same transaction. It returns
        /// true only when something was deleted and every step succeeded.
        /// </summary>
        public bool DeleteResourceItembyHeaderNameandItemName(string resourceheadername, string resourceitemname)
        {
            CpContext cpcontext = ClientContext;
            using (TransactionScope ts = new TransactionScope())
            {
                var listofresourceids = (from rheader in cpcontext.BookingHeader
                                         join rite in cpcontext.BookingResource
                                         on rheader.ResoruceHeaderID equals rite.ResourceCatID
                                         where (rheader.ResourceHeaderName.Trim() == resourceheadername.Trim()) && (rite.ResourceName.Trim() == resourceitemname.Trim())
                                         select new
                                         {
                                             rite
                                         }).ToList().Select(n => new
                                         {
                                             n.rite
                                         }).ToList();
                // Item ids are gathered first and the rows are reloaded through BookingPredicate.
                // The reloaded list is both deleted and handed to the loggers.
                if ((listofresourceids != null) && listofresourceids.Count() > 0)
                {
                    List<int> listofidslist = listofresourceids.Select(y => y.rite.ResourceID).ToList();

                    List<TblResource> listofresources = cpcontext.BookingResource.Where(BookingPredicate.IsResourceIdListExists(listofidslist)).ToList();

                    if (listofresources != null && listofresources.Count > 0)
                    {
                        try
                        {
                            cpcontext.BookingResource.DeleteAllOnSubmit(listofresources);
                            cpcontext.SubmitChanges();

                            List<DeleteLogEntryDataSummary> listofdeletelogrecord = new List<DeleteLogEntryDataSummary>();
                            // MaintenanceDataManager turns the deleted rows into summary records
                            // tagged as ResourceItem. The records are inserted only if it returns
                            // any.
                            listofdeletelogrecord = maintenancedatamanager.DeleteSummaryLogDataSummary(listofresources, GlobalEnumerationSettings.DeleteTableLogAction.ResourceItem);
                            if (listofdeletelogrecord != null && listofdeletelogrecord.Count > 0)
                            {
                                cpcontext.DeleteLogEntryDataSummary.InsertAllOnSubmit(listofdeletelogrecord);
                                cpcontext.SubmitChanges();
                            }

                            // Builds one activity entry per deleted item under DeleteResourceItem,
                            // then converts them to LogFile rows for insertion.
                            List<UserLogActivity> userlogactivityitems = LogActivityExtension.ResourceItemLogDetails(listofresources, Security.LogAction.DeleteResourceItem,
                                                                                               "Delete",
                                                                                              (!string.IsNullOrWhiteSpace(username) ? username : "Api"));
                            if (userlogactivityitems != null && userlogactivityitems.Count > 0)
                            {
                                List<ValsaVex.Security.Data.LogFile> logfilist = userlogactivityitems.LogFileListByUserActivityList();
                                if (logfilist != null && logfilist.Count > 0)
                                {
                                    cpcontext.LogFiles.InsertAllOnSubmit(logfilist);
                                    cpcontext.SubmitChanges();
                                }
                            }
                            // Completing here commits the delete and both kinds of log rows
                            // together. An exception anywhere before this rolls back all of them.
                            ts.Complete();
                            return true;
                        }
                        catch (Exception)
                        {
                            ts.Dispose();
                            return false;
                        }
                    }
                }
            }
            // Reached when no item matched or the reload found nothing. Nothing has been changed.
            return false;
        }

        /// <summary>
        /// Deletes a header found by name together with all its items in one transaction. It logs a
        /// header summary and edit-style log entry, plus a summary and log entry per item. Even
        /// when no header matches, SubmitChanges has nothing to do and the method still returns
        /// true.
        /// </summary>
        public bool DeleteResourceHeaderandDetailByHeadereName(string headername)
        {
            CpContext cpcontext = ClientContext;
            using (TransactionScope ts = new TransactionScope())
            {
                // SingleOrDefault throws when more than one header matches. That throw is outside
                // the try block, so it is not turned into false.
                TblResourceHeader resourceheader = cpcontext.BookingHeader.Where(BookingPredicate.IsHeaderExistByName(headername)).SingleOrDefault();
                // Items are loaded before the header is deleted, because afterwards there is no
                // header id to filter by.
                List<TblResource> resourcelist = resourceheader != null ? cpcontext.BookingResource.Where(BookingPredicate.HeaderId(resourceheader.ResoruceHeaderID)).ToList() : null;
                bool ishasresourceseader = resourceheader != null && resourceheader.ResoruceHeaderID > 0;
                bool ishasresourcesitem = resourcelist != null && resourcelist.Count > 0;
                try
                {
                    if (ishasresourceseader)
                    {
                        cpcontext.BookingHeader.DeleteOnSubmit(resourceheader);
                    }
                    if (ishasresourcesitem)
                    {
                        cpcontext.BookingResource.DeleteAllOnSubmit(resourcelist);
                    }
                    // The header and its items are removed in a single SubmitChanges, so neither
                    // is left behind without the other.
                    cpcontext.SubmitChanges();

                    if (ishasresourceseader)
                    {
                        // The delete summary records the header's id. The entity still holds it
                        // after deletion, so it can also feed the log details below.
                        DeleteLogEntryDataSummary deletelogitem = LogActivityExtension.LogDeleteSummary(resourceheader.ResoruceHeaderID, GlobalEnumerationSettings.DeleteTableLogAction.ResourceHeader);
                        if (deletelogitem != null)
                        {
                            cpcontext.DeleteLogEntryDataSummary.InsertOnSubmit(deletelogitem);
                            cpcontext.SubmitChanges();
                        }
                        ValsaVex.Security.Data.LogFile logfileusr = LogActivityExtension.LogEntryAction(Security.LogAction.DeleteResourceHeader,
                                                                               ValsaVex.Tool.GlobalEnumeration.GlobalEnumerationSettings.ScreenType.Sales,
                                                                               LogActivityExtension.ResourceHeaderLogDetails(resourceheader),
                                                                               GlobalEnumerationSettings.GlobalReasonType.Delete,
                                                                               (!string.IsNullOrWhiteSpace(username) ? username : "Api"),
                                                                               "",
                                                                               "");
                        cpcontext.LogFiles.InsertOnSubmit(logfileusr);
                        cpcontext.SubmitChanges();
                    }

                    if (ishasresourcesitem)
                    {
                        List<DeleteLogEntryDataSummary> deletelogitems = new List<DeleteLogEntryDataSummary>();
                        // Item summaries are built inline with Code 0 and each ResourceID as
                        // RecordNumber. For items with ids 4 and 9 this gives two summary rows.
                        deletelogitems.AddRange(resourcelist.Select(dli => new DeleteLogEntryDataSummary
                        {
                            Code = 0,
                            RecordNumber = dli.ResourceID,
                            DeletedObjectName = GlobalEnumerationSettings.DeleteTableLogAction.ResourceItem.LogEntryTableName(),
                            ActionDate = DateTime.Now
                        }));
                        if (deletelogitems != null)
                        {
                            cpcontext.DeleteLogEntryDataSummary.InsertAllOnSubmit(deletelogitems);
                            cpcontext.SubmitChanges();
                        }

                        if (resourcelist != null && resourcelist.Count > 0)
                        {
                            List<UserLogActivity> userlogactivityitems = LogActivityExtension.ResourceItemLogDetails(resourcelist, Security.LogAction.DeleteResourceItem,
                                                                                               "Delete",
                                                                                              (!string.IsNullOrWhiteSpace(username) ? username : "Api"));
                            if (userlogactivityitems != null)
                            {
                                List<ValsaVex.Security.Data.LogFile> logfilist = userlogactivityitems.LogFileListByUserActivityList();
                                if (logfilist != null)
                                {
                                    cpcontext.LogFiles.InsertAllOnSubmit(logfilist);
                                    cpcontext.SubmitChanges();
                                }
                            }
                        }
                    }
                    // Completing here commits the deletes and every log insert. Any exception
                    // before this leaves the scope uncompleted and rolls everything back.
                    ts.Complete();
                    return true;
                }
                catch (Exception)
                {
                    ts.Dispose();
                    return false;
                }
            }
        }

        /// <summary>
        /// Renames a header found by its old name to the trimmed new name. It checks neither
        /// whether the new name is already used nor logs the change. It returns null when no header
        /// matches.
        /// </summary>
        public TblResourceHeader EditResourceHeaderName(string oldheadername, string newheadername)
        {
            CpContext cpcontext = ClientContext;
            TblResourceHeader resourceheader = cpcontext.BookingHeader.Where(BookingPredicate.IsHeaderExistByName(oldheadername)).SingleOrDefault();
            if (resourceheader != null && resourceheader.ResoruceHeaderID > 0)
            {
                resourceheader.ResourceHeaderName = newheadername.Trim();
                cpcontext.SubmitChanges();
                return resourceheader;
            }
            return null;
        }

        /// <summary>
        /// Duplicate-name check for edits that skips the header's own id. With Code 5 and name
        /// "room", a header "Room" at id 7 gives true. If "Room" exists only at id 5, the result is
        /// false.
        /// </summary>
        public bool CheckForHeaderResourceByResourceheaderNameIgnoreId(ValsaVex.Booking.DataModel.ResourceMainHeader resourceheader)
        {
            CpContext cpcontext = ClientContext;
            int recordcode = resourceheader.Code;
            string headername = resourceheader.HeaderName.ToLower();
            if ((from o in cpcontext.BookingHeader
                 where o.ResoruceHeaderID != recordcode
                 where o.ResourceHeaderName.ToLower() == headername
                 select o).ToList().Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when a header with the model's Code exists with a positive id.
        /// </summary>
        public bool CheckForHeaderResourceByResourceheaderId(ValsaVex.Booking.DataModel.ResourceMainHeader resourceheader)
        {
            CpContext cpcontext = ClientContext;
            int resourceheaderid = resourceheader.Code;
            var listofexistingheader = cpcontext.BookingHeader.Where(BookingPredicate.IsHeaderExistById(resourceheaderid)).SingleOrDefault();
            if (listofexistingheader != null && listofexistingheader.ResoruceHeaderID > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Overwrites a header's fields from the model only when the stored ModifiedDateUTC, run
        /// through DateTimeOffsetHelper, is earlier than the current UTC time run through the same
        /// helper. In that case it restamps LastUpdated and ModifiedDateUTC and logs the edit. It
        /// returns the tracked header, changed or not, or null when Code matches nothing.
        /// </summary>
        public TblResourceHeader EditResourceHeaderDataModel(ValsaVex.Booking.DataModel.ResourceMainHeader resourceheader)
        {
            CpContext cpcontext = ClientContext;
            DateTimeOffset resourceheaderdatetime = ValsaVex.Tool.Helper.DateTimeDayOfMonthHelper.ObtainCurrentUTC();
            TblResourceHeader listofexistingheader = cpcontext.BookingHeader.Where(BookingPredicate.IsHeaderExistById(resourceheader.Code)).SingleOrDefault();
            if (listofexistingheader != null && listofexistingheader.ResoruceHeaderID > 0)
            {
                // The current time is taken once before the lookup and compared against the stored
                // stamp. A header whose stamp is not earlier is left as it was.
                bool ischeck = ValsaVex.Tool.Helper.DateTimeDayOfMonthHelper.DateTimeOffsetHelper(listofexistingheader.ModifiedDateUTC) < ValsaVex.Tool.Helper.DateTimeDayOfMonthHelper.DateTimeOffsetHelper(resourceheaderdatetime);
                if (ischeck)
                {
                    listofexistingheader.ResourceHeaderName = resourceheader.HeaderName;
                    listofexistingheader.ResourceType = resourceheader.Status;
                    listofexistingheader.DocketPrint = resourceheader.DocketPrint;
                    listofexistingheader.ResourceColour = resourceheader.Color;
                    listofexistingheader.ResourceHeaderDescription = resourceheader.Description;
                    listofexistingheader.LastUpdated = DateTime.Now;
                    listofexistingheader.ModifiedDateUTC = DateTime.UtcNow;
                }
                // Runs whether or not any field changed. When nothing was modified this saves
                // nothing.
                cpcontext.SubmitChanges();
                if (ischeck == true)
                {
                    LogFile logfileusr = LogActivityExtension.LogEntryAction(Security.LogAction.ResourceHeaderEdit,
                                                                               GlobalEnumerationSettings.ScreenType.Sales,LogActivityExtension.ResourceHeaderLogDetails(listofexistingheader),
                                                                               GlobalEnumerationSettings.GlobalReasonType.Edit,
                                                                               (!string.IsNullOrWhiteSpace(username) ? username : "Api"),
                                                                               "",
                                                                               "");
                    if (logfileusr != null)
                    {
                        cpcontext.LogFiles.InsertOnSubmit(logfileusr);
                        cpcontext.SubmitChanges();
                    }
                }
                return listofexistingheader;
            }
            return null;
        }

        /// <summary>
        /// Deletes all items under the header, with no transaction and no logs. An entrytype of
        /// zero or less, or a header with no items, deletes nothing and returns false.
        /// </summary>
        public bool DeleteResourceItemsByHeaderId(int headerid, int entrytype)
        {
            CpContext cpcontext = ClientContext;
            List<TblResource> listofresourcesitems = cpcontext.BookingResource.Where(BookingPredicate.HeaderId(headerid)).ToList();
            if (listofresourcesitems != null && listofresourcesitems.Count > 0 && entrytype > 0)
            {
                cpcontext.BookingResource.DeleteAllOnSubmit(listofresourcesitems);
                cpcontext.SubmitChanges();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the items selected by BookingPredicate.IsIdsExists for the given codes. The list
        /// is empty rather than null when none match.
        /// </summary>
        public IList<TblResource> CheckForResourceItemByDetailsCodeList(List<int> listofItemcodes)
        {
            CpContext cpcontext = ClientContext;
            var listofitems = cpcontext.BookingResource.Where(BookingPredicate.IsIdsExists(listofItemcodes)).ToList();
            return listofitems;
        }

        /// <summary>
        /// Returns the items selected by BookingPredicate.IsResourceIdNotExists for the given list.
        /// </summary>
        public IList<TblResource> CheckForResourceNameIgnoretheidListbyIds(List<int> listofresourcelist)
        {
            CpContext cpcontext = ClientContext;
            return cpcontext.BookingResource.Where(BookingPredicate.IsResourceIdNotExists(listofresourcelist)).ToList();
        }

        /// <summary>
        /// Updates stored items from the model's resource list and returns the header with the
        /// stored items. Each item is saved on its own with no transaction, so updates made before
        /// an exception stay. Items are updated even when the header id in the model matches
        /// nothing, and the method then returns null.
        /// </summary>
        public ValsaVex.Booking.DataModel.BookingAssociation EditResourceItemListByAssociation(ValsaVex.Booking.DataModel.BookingAssociation resourceassociationmodel)
        {
            CpContext cpcontext = ClientContext;
            ValsaVex.Booking.Data.TblResourceHeader resourceheader = resourceassociationmodel._resourceheader;
            List<ValsaVex.Booking.TblResource> resourcesitems = resourceassociationmodel._resourcelist;
            ValsaVex.Booking.Data.TblResourceHeader listofexistingheader = cpcontext.BookingHeader.Where(BookingPredicate.IsHeaderExistById(resourceheader.ResoruceHeaderID)).SingleOrDefault();
            // Item ids come from the incoming list. Ids that are not stored are ignored, since
            // only stored rows are loaded and walked.
            List<int> resourceids = resourcesitems.Select(u => u.ResourceID).ToList();
            List<ValsaVex.Booking.TblResource> listofexistingresourceitems = cpcontext.BookingResource.Where(BookingPredicate.IsIdsExists(resourceids)).ToList();
            try
            {
                foreach (var vsingledb in listofexistingresourceitems)
                {
                    // SingleOrDefault throws if the incoming list holds the same ResourceID twice.
                    // The catch below then returns null.
                    var vsingleitems = resourcesitems.Where(u => u.ResourceID == vsingledb.ResourceID).SingleOrDefault();
                    if (vsingleitems != null)
                    {
                        // An update is applied only when the stored LastUpdated is null or older
                        // than the incoming one. An item stored at 10:00 and sent with 09:00 is
                        // left untouched.
                        if (vsingledb.LastUpdated == null || vsingledb.LastUpdated < vsingleitems.LastUpdated)
                        {
                            vsingledb.ResourceName = vsingleitems.ResourceName;
                            // ResourceCatID is copied too, so an item can be moved to another
                            // header by this edit.
                            vsingledb.ResourceCatID = vsingleitems.ResourceCatID;
                            vsingledb.ResourceDescription = vsingleitems.ResourceDescription;
                            // The stored stamp becomes the local time now, not the incoming value.
                            // The next edit must carry a later LastUpdated to pass the check
                            // above.
                            vsingledb.LastUpdated = DateTime.Now;
                            LogFile logactionfile = LogActivityExtension.LogEntryAction(Security.LogAction.ResourceItemEdit,
                                                                               GlobalEnumerationSettings.ScreenType.Sales,
                                                                               LogActivityExtension.ResourceItemLogDetails(vsingledb),
                                                                               GlobalEnumerationSettings.GlobalReasonType.Edit,
                                                                               (!string.IsNullOrWhiteSpace(username) ? username : "Api"),
                                                                               "",
                                                                               "");
                            cpcontext.LogFiles.InsertOnSubmit(logactionfile);
                        }
                        // SubmitChanges runs for every matched item, and the log row queued above
                        // is saved in the same call.
                        cpcontext.SubmitChanges();
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            // The header is checked only after the item updates have been saved, so a missing
            // header does not undo them.
            if (listofexistingheader == null)
            {
                return null;
            }
            var listofBookingParameter = new ValsaVex.Booking.DataModel.BookingAssociation();
            // The header is returned as a fresh copy. ModifiedDateUTC is not carried over.
            listofBookingParameter._resourceheader = new TblResourceHeader
            {
                ResoruceHeaderID = listofexistingheader.ResoruceHeaderID,
                ResourceColour = listofexistingheader.ResourceColour,
                ResourceHeaderDescription = listofexistingheader.ResourceHeaderDescription,
                ResourceHeaderName = listofexistingheader.ResourceHeaderName,
                ResourceType = listofexistingheader.ResourceType,
                DocketPrint = listofexistingheader.DocketPrint,
                CreatedDate = listofexistingheader.CreatedDate,
                LastUpdated = listofexistingheader.LastUpdated
            };
            listofBookingParameter._resourcelist = new List<ValsaVex.Booking.TblResource>();
            // Returns the tracked item entities as they stand after the updates, not the caller's
            // input objects.
            listofBookingParameter._resourcelist.AddRange(listofexistingresourceitems);
            return listofBookingParameter;
        }
    }
}
