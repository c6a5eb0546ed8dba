/*
 * Reads, checks, edits and deletes branch records, which live as SalesRepList rows in the
 * ClientContext data context; most branch queries add the SalesRepListsPredicate.IsBranch filter,
 * while the listing and name lookups filter on Discontinued being true instead. Most list queries
 * run inside CreateNoLockTransaction, and the two change-list methods fall back to
 * GetListOfBranches when no cutoff is given. EditBranch and AddUsersToTheBranchAdded write the
 * ModifiedDate and ModifiedDateUTC stamps that those change-list methods filter on. Writes are
 * queued on the context and only reach the store when SubmitChanges runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.Inventory.Data;
using ValsaVex.Security.Data;
using System.Text;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.Helper;

namespace ValsaVex.Maintenance
{
    /// <summary>
    /// Part of the business layer. Contains the methods to handle data manipulation
    /// </summary>
    public partial class MaintenanceDataManager : DataManager
    {
        /// <summary>
        /// Builds one line of text from the branch's Code, Name, Address, Suburb and PCode for a
        /// log entry. Code is labelled "Record id" and PCode "Branch Code", and each value is
        /// followed by the PaddingRightSpace3 setting as a separator.
        /// </summary>
        internal string BranchDetailsLog(SalesRepList branchInfo)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Record id: {0} {1}", branchInfo.Code, GlobalEnumerationSettings.PaddingRightSpace3);
            sb.AppendFormat("Branch Name: {0} {1}", branchInfo.Name, GlobalEnumerationSettings.PaddingRightSpace3);
            sb.AppendFormat("Address: {0} {1}", branchInfo.Address, GlobalEnumerationSettings.PaddingRightSpace3);
            sb.AppendFormat("Suburb: {0} {1}", branchInfo.Suburb, GlobalEnumerationSettings.PaddingRightSpace3);
            sb.AppendFormat("Branch Code: {0} {1}", branchInfo.PCode, GlobalEnumerationSettings.PaddingRightSpace3);

            return sb.ToString();
        }

        public bool DeleteBranchInformationByBranchName(string branchname)
        {
            CpContext db = ClientContext;
            // Every branch row with the given name is collected, so a duplicated name deletes all
            // of its rows in one submit.
            var branch = db.SalesRepLists.Where(SalesRepListsPredicate.IsBranch()).Where(SalesRepListsPredicate.BranchNameIs(branchname)).ToList();
            if (branch != null && branch.Count > 0)
            {
                db.SalesRepLists.DeleteAllOnSubmit(branch);
                db.SubmitChanges();
                return true;
            }
            else
            {
                // False tells the caller that no branch had this name and nothing was deleted.
                return false;
            }
        }
        /// <summary>
        /// Returns branches changed at or after the local cutoff, ordered by Code. With no cutoff,
        /// or when nothing matched, it returns the full GetListOfBranches result instead of an
        /// empty list.
        /// </summary>
        public IList<SalesRepList> GetBranchListModified(DateTime? lastmodifieddate)
        {
            bool createddate = lastmodifieddate.HasValue;
            CpContext db = ClientContext;
            using (CreateNoLockTransaction())
            {
                if (createddate)
                {
                    List<SalesRepList> lastmodifiedlist = db.SalesRepLists.Where(SalesRepListsPredicate.IsBranch()).Where(i => i.ModifiedDate >= lastmodifieddate.Value).OrderBy(i => i.Code).ToList();

                    if (lastmodifiedlist.Any())
                    {
                        return lastmodifiedlist;
                    }
                }
            }
            // Reached both when lastmodifieddate is null and when the filtered query found no
            // rows.
            return GetListOfBranches();
        }
        /// <summary>
        /// UTC version of the change list. Unlike GetBranchListModified, a cutoff that matches
        /// nothing yields null rather than the full list. With no cutoff it returns
        /// GetListOfBranches, or null when that list is empty.
        /// </summary>
        public IList<SalesRepList> GetBranchListModifiedUTC(DateTimeOffset? lastmodifieddate)
        {
            bool createddate = lastmodifieddate.HasValue;
            CpContext db = ClientContext;
            using (CreateNoLockTransaction())
            {
                if (createddate)
                {
                    // Rebuilding the offset from its parts keeps milliseconds and treats the stored
                    // value as UTC. A row saved at 10:00:00.700 passes a cutoff of 10:00:00.500.
                    List<SalesRepList> lastmodifiedlist = db.SalesRepLists.Where(SalesRepListsPredicate.IsBranch()).Where(i => new DateTimeOffset(i.ModifiedDateUTC.Year, i.ModifiedDateUTC.Month, i.ModifiedDateUTC.Day, i.ModifiedDateUTC.Hour, i.ModifiedDateUTC.Minute, i.ModifiedDateUTC.Second, i.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= lastmodifieddate.Value).OrderBy(i => i.Code).ToList();

                    if (lastmodifiedlist.Any())
                    {
                        return lastmodifiedlist;
                    }
                    return null;
                }
                // Only reached when no cutoff was given.
                IList<SalesRepList> salesrepList = GetListOfBranches();

                if (salesrepList != null && salesrepList.Count > 0)
                {
                    return salesrepList;
                }
                return null;
            }
        }
        /// <summary>
        /// Lists every SalesRepList row whose Discontinued flag is true, ordered by Code, with no
        /// IsBranch filter. It is the fallback list for both change-list methods.
        /// </summary>
        public IList<SalesRepList> GetListOfBranches()
        {
            CpContext db = ClientContext;

            List<SalesRepList> userlist = null;

            using (CreateNoLockTransaction())
            {
                userlist = db.SalesRepLists.Where(branch => branch.Discontinued == true).OrderBy(o => o.Code).ToList();
            }
            return userlist;
        }
        /// <summary>
        /// Returns every branch profile, with no filter and without the no-lock transaction.
        /// </summary>
        public IList<BranchProfiles> GetBranchProfileList()
        {
            CpContext db = ClientContext;
            return db.BranchProfiles.Select(branchprofilelist => branchprofilelist).ToList();
        }
        /// <summary>
        /// Matches names case-insensitively by lowering both sides, and keeps only rows with
        /// Discontinued set to true. A null branchname throws when ToLower is called.
        /// </summary>
        public IList<SalesRepList> GetBranchByName(string branchname)
        {
            CpContext db = ClientContext;
            string branchNameLower = branchname.ToLower();
            return db.SalesRepLists.Where(branchlist => branchlist.Name.ToLower() == branchNameLower && branchlist.Discontinued == true).ToList();
        }
        /// <summary>
        /// The profile name is a substring match on the related profile's BranchProfileType, so
        /// "Retail" would also match a type such as "Retail Outlet". The branch name is compared
        /// case-insensitively.
        /// </summary>
        public IList<SalesRepList> GetBranchByNameAndProfileName(string branchname, string branchprofilename)
        {
            CpContext db = ClientContext;
            string branchName = branchname.ToLower();

            return
                db.SalesRepLists.Where(
                    branchlist =>
                    branchlist.Name.ToLower() == branchName &&
                    branchlist.BranchProfile.BranchProfileType.Contains(branchprofilename))
                    .Where(
                        discontinuedbranchlist => discontinuedbranchlist.Discontinued == true).ToList();
        }
        /// <summary>
        /// profileid is expected to be the decimal text of a BranchProfileID. SingleOrDefault gives
        /// null when no profile has that id.
        /// </summary>
        public BranchProfiles GetBranchProfileById(string profileid)
        {
            {
                CpContext db = ClientContext;
                return

                    db.BranchProfiles.Where(
                        branchprofilesingle =>
                        branchprofilesingle.BranchProfileID == int.Parse(profileid))
                        .SingleOrDefault();

            }
        }
        public SalesRepList GetBranchByBranchcode(string branchcode)
        {
            CpContext db = ClientContext;
            // SingleOrDefault returns null when no branch has this code and throws
            // InvalidOperationException if more than one does.
            return db.SalesRepLists.Where(SalesRepListsPredicate.BranchCodeIs(branchcode)).Where(SalesRepListsPredicate.IsBranch()).SingleOrDefault();
        }
        public SalesRepList GetBranchByBranchRecordId(int storerecordid)
        {
            CpContext db = ClientContext;
            // Looks up any SalesRepList row by record id, without the IsBranch filter used by the
            // other lookups.
            return db.SalesRepLists.Where(SalesRepListsPredicate.RecordId(storerecordid)).SingleOrDefault();
        }
        /// <summary>
        /// Used when editing a branch: returns another branch that already uses this code, skipping
        /// the record being edited, or null when the code is free. Two or more clashing rows make
        /// SingleOrDefault throw.
        /// </summary>
        public SalesRepList CheckForBranchCodeValidationForEdit(int branchrecordnumber, string branchcode)
        {
            CpContext db = ClientContext;
            SalesRepList branchinfo = db.SalesRepLists.Where(SalesRepListsPredicate.IsBranch()).Where(SalesRepListsPredicate.NotBranchRecordNumber(branchrecordnumber)).Where(SalesRepListsPredicate.BranchCodeIs(branchcode)).SingleOrDefault();

            if (branchinfo != null)
            {
                return branchinfo;
            }

            return null;
        }
        /// <summary>
        /// Same check as the code validation, but for the branch name.
        /// </summary>
        public SalesRepList CheckForBranchNameValidationForEdit(int branchrecordnumber, string branchname)
        {
            CpContext db = ClientContext;
            SalesRepList branchinfo = db.SalesRepLists.Where(SalesRepListsPredicate.IsBranch()).Where(SalesRepListsPredicate.NotBranchRecordNumber(branchrecordnumber)).Where(SalesRepListsPredicate.BranchNameIs(branchname)).SingleOrDefault();

            if (branchinfo != null)
            {
                return branchinfo;
            }

            return null;
        }
        /// <summary>
        /// Finds the stored branch by PCode and copies the submitted values onto it. It returns the
        /// tracked entity, or null when no branch has that PCode.
        /// </summary>
        public SalesRepList EditBranch(SalesRepList branchinformation)
        {
            // Current UTC time, passed through the same helper used on the stored stamp below so
            // that the two values can be compared.
            DateTimeOffset datenow = DateTimeDayOfMonthHelper.DateTimeOffsetHelper(DateTimeDayOfMonthHelper.ObtainCurrentUTC());

            CpContext db = ClientContext;

            SalesRepList editbranch = db.SalesRepLists.Where(SalesRepListsPredicate.IsBranch()).Where(SalesRepListsPredicate.PCodeIs(branchinformation.PCode)).SingleOrDefault();

            // A matching row whose Code is zero or negative is left untouched, but it is still
            // returned.
            if (editbranch != null && editbranch.Code > 0)
            {
                // Fields are copied only when now is later than the stored ModifiedDateUTC. If the
                // stored stamp is ahead of the clock, the copy is skipped, yet the stamps below
                // are still rewritten and saved.
                if (datenow > DateTimeDayOfMonthHelper.DateTimeOffsetHelper(editbranch.ModifiedDateUTC))
                {
                    editbranch.Name = branchinformation.Name;
                    editbranch.Address = branchinformation.Address;
                    editbranch.Discontinued = branchinformation.Discontinued;
                    editbranch.CreateDate = branchinformation.CreateDate;
                    editbranch.Email = branchinformation.Email;
                    editbranch.Fax = branchinformation.Fax;
                    editbranch.Suburb = branchinformation.Suburb;
                    editbranch.SaleScrDispSalesRepInd = branchinformation.SaleScrDispSalesRepInd;
                    editbranch.DisplayOnInvoice1 = branchinformation.DisplayOnInvoice1;
                    editbranch.DisplayOnInvoice2 = branchinformation.DisplayOnInvoice2;
                    editbranch.DisplayOnInvoice3 = branchinformation.DisplayOnInvoice3;
                    editbranch.Latitude = branchinformation.Latitude;
                    editbranch.Longitude = branchinformation.Longitude;
                    editbranch.SaleScrDispSalesRepInd = branchinformation.SaleScrDispSalesRepInd;
                    editbranch.SalesTax = branchinformation.SalesTax;
                    editbranch.TouchScreenModeInd = branchinformation.TouchScreenModeInd;
                    editbranch.DpsEnabled = branchinformation.DpsEnabled;
                    editbranch.SalesTax = branchinformation.SalesTax;
                    // A missing profile id is stored as 0 rather than null.
                    editbranch.BranchProfileId = branchinformation.BranchProfileId.HasValue
                        ? branchinformation.BranchProfileId
                        : 0;
                    editbranch.DealerCode = branchinformation.DealerCode;
                    editbranch.SkinTextColour = branchinformation.SkinTextColour;
                    editbranch.SkinBGColour = branchinformation.SkinBGColour;
                    editbranch.EpayPassword = branchinformation.EpayPassword;
                    editbranch.EpayUsername = branchinformation.EpayUsername;

                    editbranch.EpayTerminalId = branchinformation.EpayTerminalId;

                    editbranch.Contact = branchinformation.Contact;
                    editbranch.DtFmt = branchinformation.DtFmt;

                    editbranch.IsSpeedButtonImageEnabled = branchinformation.IsSpeedButtonImageEnabled;
                    editbranch.XeroGroupName = branchinformation.XeroGroupName;
                    editbranch.TmDif = branchinformation.TmDif;

                    //XeroEmployeeID
                    editbranch.XeroEmployeeID = branchinformation.XeroEmployeeID;
                    editbranch.SmsUser = branchinformation.SmsUser;
                    editbranch.SmsPassword = branchinformation.SmsPassword;

                    editbranch.PrintType = branchinformation.PrintType;


                    editbranch.Mobile = branchinformation.Mobile;
                    editbranch.HPhone = branchinformation.HPhone;
                    editbranch.Discontinued = branchinformation.Discontinued;

                    editbranch.TillCount = branchinformation.TillCount;
                    editbranch.TillPrefix = branchinformation.TillPrefix;
                }
                // Runs whenever the branch was found, even when the copy above was skipped. It
                // moves the branch into the next GetBranchListModified and
                // GetBranchListModifiedUTC results.
                editbranch.ModifiedDate = DateTime.Now;
                editbranch.ModifiedDateUTC = DateTime.UtcNow;
                db.SubmitChanges();
            }
            return editbranch;
        }

        /// <summary>
        /// Adds a SalesRepList row for each user that the given branch does not yet have. Each new
        /// row copies that user's contact details from an existing row with the same full name.
        /// </summary>
        private void AddUsersToTheBranchAdded(SalesRepList salesReplist)
        {
            var branchinfomation = salesReplist;
            CpContext db = ClientContext;
            // Loads all users and all SalesRepList rows into memory, so the per-user checks below
            // run locally rather than as store queries.
            List<Usr> users = db.Usrs.ToList();
            bool hasUsers = users != null && users.Count > 0;
            List<SalesRepList> existingUserlist = db.SalesRepLists.ToList();

            // Distinct contact tuples from rows with Discontinued false, used to find a user's
            // details by full name.
            var distinctUsers = db.SalesRepLists.Where(sl => sl.Discontinued == false).Select(sl => new { sl.Name, sl.Address, sl.Suburb, PhoneNo = sl.HPhone, sl.Mobile, sl.Email }).Distinct().ToList();
            var usersListtosave = new List<SalesRepList>();

            foreach (Usr user in users)
            {
                Usr trule = user;

                // Full name is first name and surname, each trimmed and joined by one space, so
                // "Ann " and " Lee" give "Ann Lee".
                string fullname = trule.FNa.Trim() + " " + trule.Sur.Trim();

                // A user counts as already assigned when some row has this full name and a Code
                // equal to the branch's PCode read as an integer. A PCode that is not numeric
                // throws FormatException here.
                var getAssignedBranch = existingUserlist.Where(i => i.Name == fullname && i.Code == int.Parse(branchinfomation.PCode)).ToList();
                if (!(getAssignedBranch != null && getAssignedBranch.Count > 0))
                {
                    // If one name appears with two different sets of contact details,
                    // SingleOrDefault throws. A name with no match is skipped.
                    var userStfinfo = distinctUsers.Where(i => i.Name == fullname).SingleOrDefault();
                    if (userStfinfo != null)
                    {
                        // The new row takes the branch's PCode and has zero tills and an empty
                        // till prefix.
                        usersListtosave.Add(new SalesRepList()
                        {
                            Name = fullname,
                            Address = userStfinfo.Address,
                            Suburb = userStfinfo.Suburb,
                            HPhone = userStfinfo.PhoneNo,
                            Mobile = userStfinfo.Mobile,
                            Email = userStfinfo.Email,
                            Discontinued = false,
                            DtFmt = "dd/mm/yyy",
                            PCode = branchinfomation.PCode,
                            CreateDate = DateTime.Now,
                            ModifiedDate = DateTime.Now,
                            ModifiedDateUTC = DateTime.UtcNow,
                            TillCount = 0,
                            TillPrefix = string.Empty
                        });
                    }
                }
            }

            if (usersListtosave != null && usersListtosave.Count > 0)
            {
                try
                {
                    // All new rows are saved in one submit before the users are touched.
                    db.SalesRepLists.InsertAllOnSubmit(usersListtosave);
                    db.SubmitChanges();

                    // Every user, not just the ones added, gets fresh modified stamps in a second
                    // submit.
                    var allUsers = db.Usrs.ToList();
                    allUsers.ForEach(u =>
                    {
                        u.ModifiedDateUTC = DateTime.UtcNow;
                        u.LastModified = DateTime.Now;
                    });

                    // Exceptions from either submit are caught and discarded, so the method
                    // returns normally either way. If the second submit fails, rows saved by the
                    // first remain.
                    db.SubmitChanges();
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
