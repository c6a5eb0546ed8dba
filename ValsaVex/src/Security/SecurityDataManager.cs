/*
 * Reads and writes users, user groups, group access rows, sales-rep and branch allocation rows,
 * login cookies, company (WebUsers) records, screen permissions, access tokens and registrations
 * through two LINQ to SQL contexts. ClientContext serves per-company tables such as Usrs,
 * UserGrps, UserAccess, SalesRepLists and timesheet tables, while Context serves tables such as
 * WebUsers, UsrCookies, ScreenSecurity and TokenAccessStore. A user row is tied to its
 * SalesRepList rows only by the text "FNa Sur", so every create, update and delete rebuilds that
 * string. Multi-step writes run inside a TransactionScope and insert their LogFile rows in the
 * same scope, so a failure before Complete rolls back data and log together. Most lookups return
 * null rather than an empty list.
 */
using System;
using System.Transactions;
using System.Linq;
using System.Linq.Expressions;
using ValsaVex.Db;
using ValsaVex.Data;
using ValsaVex.Internal.Security;
using ValsaVex.Internal.Security.Data;
using ValsaVex.Security.Data;
using System.Collections.Generic;
using System.Text;
using ValsaVex.LogActivities;
using System.Web;
using System.Web.Security;
using ValsaVex.Publicmodels;
using System.Data.Linq;
using ValsaVex.Maintenance.Data;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.GlobalAppSettings;
using ValsaVex.Tool;
using System.Data.Linq.SqlClient;
using ValsaVex.Timesheet.Data;
using ValsaVex.Publicmodels.PublicModelInformation;
using System.Security.Cryptography;
using ValsaVex.Net;
using ValsaVex.Tool.Helper;
using System.Web.Hosting;
using System.Net.Mail;
using System.Net.Mime;

namespace ValsaVex.Security
{
    /// <summary>
    /// Data-access manager built on DataManager, whose ClientContext, Context and transaction
    /// helpers every method here uses. The create and update methods copy allocations from the
    /// branch rows already present in SalesRepLists, so those rows must exist before users are
    /// allocated to branches.
    /// </summary>
    public class SecurityDataManager : DataManager
    {
        #region Constructor

        /// <summary>
        /// Created in every constructor, whichever base overload runs, so it is never null once
        /// construction finishes.
        /// </summary>
        private LogActivities.LogDataManager logdatamanager;
        public SecurityDataManager()
            : base()
        {
            this.logdatamanager = new LogActivities.LogDataManager();
        }

        public SecurityDataManager(string username)
            : base(username)
        {
            this.logdatamanager = new LogActivities.LogDataManager();

        }

        /// <summary>
        /// Passes the acting user, branch code, screen name and super-user id to the base. The
        /// log-writing methods below read this.username, this.branchcode, this.screenname and
        /// this.superuserid and substitute defaults such as "api" or an empty string when they are
        /// blank, so the shorter overloads still produce log rows.
        /// </summary>
        public SecurityDataManager(string username, string branchcode, string screenname, string superuserid)
            : base(username, branchcode, screenname, superuserid)
        {
            this.logdatamanager = new LogActivities.LogDataManager();
        }

        #endregion Constructor

        #region IUserGroupRepository Members


        /// <summary>
        /// Copies every UserAccess row of group from onto group to as (AccessPage, AccessFunc)
        /// pairs. Only the target group is checked, through GetUserGroup: an unknown target throws
        /// CpException, while a source with no rows returns false without writing. Rows the target
        /// already has are left in place, so copying the same group twice inserts each pair a
        /// second time.
        /// </summary>
        public bool CopyUserGroup(string from, string to)
        {
            // Check if group exists
            if (GetUserGroup(to) == null)
            {
                throw new CpException(string.Format("Group name '{0}' does not exist", to));
            }

            List<Data.UserAccess> accesses = GetAllUserAccess(from);
            if (accesses == null || accesses.Count == 0)
            {
                return false;
            }

            // All new rows are queued with InsertOnSubmit and written by the single SubmitChanges
            // below, which LINQ to SQL runs in its own transaction, so a database error rejects
            // the whole batch instead of leaving part of it inserted.
            CpContext dbx = this.ClientContext;
            foreach (Data.UserAccess userAccess in accesses)
            {
                Data.UserAccess access = new Data.UserAccess();
                access.GroupName = to;
                access.AccessPage = userAccess.AccessPage;
                access.AccessFunc = userAccess.AccessFunc;

                dbx.UserAccess.InsertOnSubmit(access);
            }
            dbx.SubmitChanges();

            return true;
        }
        #endregion


        /// <summary>
        /// Counts the UsrCookies rows that are not bypass logins and whose company code equals the
        /// current client connection name, so the count is scoped to the company this request is
        /// connected to. Both predicates run in the database and only the number comes back.
        /// </summary>
        public int CountTotalLogin()
        {
            string dbname = DbFactory.Instance.ClientConnectionName;
            return Context.UsrCookies.Where(UsrCookiesPredicate.IsFromBypass(false)).Where(UsrCookiesPredicate.CompanyCodeIs(dbname)).Count();
        }

        /// <summary>
        /// Same count as CountTotalLogin, narrowed further to the cookies that IsLicenseGroupExists
        /// matches for lcgroupname.
        /// </summary>
        public int CountTotalAditionalLoginLcCount(string lcgroupname)
        {
            string dbname = DbFactory.Instance.ClientConnectionName;
            return Context.UsrCookies.Where(UsrCookiesPredicate.IsFromBypass(false)).Where(UsrCookiesPredicate.CompanyCodeIs(dbname)).Where(UsrCookiesPredicate.IsLicenseGroupExists(lcgroupname)).Count();
        }


        /// <summary>
        /// Builds a UserDetails for the login name plus the branches the person is allocated to.
        /// Allocation rows are found by the full name "FNa Sur", so a user whose SalesRepLists rows
        /// carry a different name gets BranchAlocation null. Returns null when no user with a
        /// positive Id exists.
        /// </summary>
        public UserDetails GetCompanyUserBranchAllocation(string username)
        {
            UserDetails userDetails = null;
            Data.Usr userentry = this.GetUserByUserId(username);
            if (userentry != null && userentry.Id > 0)
            {
                // The full name is formatted from the stored fields without trimming, so any
                // stored spaces become part of the lookup key; FNa "First" and Sur "Last" give the
                // key "First Last".
                string fullusername = string.Format("{0} {1}", userentry.FNa, userentry.Sur);
                IList<SalesRepList> repbranchlist = this.getBranchListAllocatedForEmployeeByFullName(fullusername);
                bool hasbranchalocation = (repbranchlist != null && repbranchlist.Count > 0);
                userDetails = new UserDetails()
                {
                    ID = userentry.Id,
                    FirstName = userentry.FNa,
                    SurName = userentry.Sur,
                    UserType = userentry.UTy,
                    UserName = userentry.UId,
                    UserPassword = userentry.Psw,
                    LogTime = userentry.LogTime.HasValue ? userentry.LogTime.Value : default(DateTime?),
                    LogoutUser = userentry.LogoutUsr,
                    UseSMS = userentry.UseSms
                };
                if (!hasbranchalocation)
                {
                    userDetails.BranchAlocation = null;
                    return userDetails;
                }
                else
                {
                    // Only non-blank PCode values become branch codes: allocation rows with PCode
                    // "01", "" and "02" give the list "01", "02", which
                    // getBranchListByBranchCodeList turns into Branch records.
                    List<string> branchcodelist = repbranchlist.Where(i => !string.IsNullOrWhiteSpace(i.PCode)).Distinct().Select(i => i.PCode).ToList();
                    List<Branch> branchlist = this.getBranchListByBranchCodeList(branchcodelist);
                    // getBranchListByBranchCodeList returns null instead of an empty list when no
                    // branch matches; null leaves BranchAlocation unset while the user details are
                    // still returned below.
                    bool hasbranchallocated = (branchlist != null);
                    if (branchlist != null)
                    {
                        userDetails.BranchAlocation = new List<UserBranchAlocation>();
                    }

                    if (hasbranchallocated)
                    {
                        userDetails.BranchAlocation.AddRange(
                            branchlist.Select(britem => new UserBranchAlocation()
                            {
                                BranchCode = britem.Code,
                                BranchName = britem.Name
                            })
                            );
                    }
                    // userentry.Id was already checked to be positive, so this test holds whenever
                    // this branch is reached and the details are returned.
                    if (userDetails != null && userDetails.ID > 0)
                    {
                        return userDetails;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns one UserDetails per user, with contact fields taken from that person's
        /// allocation rows and the branches those rows reference, or null when there are no users.
        /// Each user costs a separate allocation query and a separate branch query, so the number
        /// of database round trips grows with the user count.
        /// </summary>
        public IList<UserDetails> UserListWithBranchAlocation()
        {
            IList<Data.Usr> userlist = this.GetAllUserList();
            bool hasusers = (userlist != null && userlist.Any());
            IList<UserDetails> userDetailslist = new List<UserDetails>();
            if (hasusers)
            {
                foreach (Data.Usr usentry in userlist)
                {
                    Data.Usr usitem = usentry;
                    string fullUserName = string.Format("{0} {1}", usitem.FNa, usitem.Sur);
                    IList<SalesRepList> repbranchlist = this.getBranchListAllocatedForEmployeeByFullName(fullUserName);
                    UserDetails userDetails = new UserDetails()
                    {
                        ID = usentry.Id,
                        FirstName = usentry.FNa,
                        SurName = usentry.Sur,
                        UserType = usentry.UTy,
                        UserName = usentry.UId,
                        UserPassword = usentry.Psw,
                        LogTime = usitem.LogTime.HasValue ? usitem.LogTime.Value : default(DateTime?),
                        LogoutUser = usitem.LogoutUsr,
                        UseSMS = usitem.UseSms
                    };
                    if (repbranchlist != null && repbranchlist.Any())
                    {
                        //first branch information, since we are not able to save multiple time
                        var gentity = repbranchlist.Where(i => i.Name == fullUserName && i.Discontinued == false).Select(i => new { BranchCode = 0, Address = i.Address, Suburb = i.Suburb, Phone = i.HPhone, Mobile = i.Mobile, Email = i.Email }).Distinct().ToList();
                        // The loop overwrites the same fields on each pass, so the last distinct
                        // active row wins: with two rows for the same name that differ only in
                        // Mobile, the returned Mobile comes from whichever row the query lists
                        // second. A user whose matching rows are all discontinued keeps empty
                        // contact fields.
                        if (gentity != null && gentity.Count > 0)
                        {
                            foreach (var gitem in gentity)
                            {
                                userDetails.Address = gitem.Address;
                                userDetails.Suburb = gitem.Suburb;
                                userDetails.Phone = gitem.Phone;
                                userDetails.Mobile = gitem.Mobile;
                                userDetails.Email = gitem.Email;
                            }
                        }
                        // Rows with a blank PCode carry contact details only and are not counted
                        // as branch allocations.
                        List<string> branchcodelist = repbranchlist.Where(i => !string.IsNullOrWhiteSpace(i.PCode)).Distinct().Select(i => i.PCode).ToList();
                        if (branchcodelist != null && branchcodelist.Count > 0)
                        {
                            List<Branch> branchlist = this.getBranchListByBranchCodeList(branchcodelist);
                            bool hasbranchallocated = (branchlist != null);
                            if (branchlist != null)
                            {
                                userDetails.BranchAlocation = new List<UserBranchAlocation>();
                            }

                            if (hasbranchallocated)
                            {
                                userDetails.BranchAlocation.AddRange(
                                    branchlist.Select(britem => new UserBranchAlocation()
                                    {
                                        BranchCode = britem.Code,
                                        BranchName = britem.Name
                                    })
                                    );
                            }
                        }
                    }
                    userDetailslist.Add(userDetails);
                }
            }
            // An empty result is reported as null, like the other list methods here, so callers
            // must test for null rather than for Count zero.
            if (userDetailslist.Count > 0)
            {
                return userDetailslist;
            }
            return null;
        }

        /// <summary>
        /// Lists the users who have both a first name and a surname and a matching allocation row,
        /// combining the Usr identity with that row's contact fields. The whole read runs inside
        /// CreateNoLockTransaction, and the allocation rows are loaded once and matched in memory.
        /// </summary>
        public List<UserDetails> UserList()
        {
            CpContext dbx = this.ClientContext;
            List<UserDetails> userlist = new List<UserDetails>();
            using (CreateNoLockTransaction())
            {

                List<Data.Usr> usrlist = dbx.Usrs.ToList();
                if (usrlist != null && usrlist.Count > 0)
                {
                    // SalesRepListsSelector.GetUserDetails projects each non-branch row into a
                    // UserDetails; the matching below compares the user's "FNa Sur" against that
                    // projection's FirstName.
                    List<UserDetails> branchlist = dbx.SalesRepLists.Where(SalesRepListsPredicate.IsNotBranch()).Select(SalesRepListsSelector.GetUserDetails()).ToList();

                    bool hasbranchcodelist = (branchlist != null && branchlist.Count > 0);
                    foreach (Data.Usr uentry in usrlist)
                    {
                        // Users with a blank first name or surname are skipped, since no full name
                        // can be built to find their allocation row.
                        bool isvalid = (!string.IsNullOrWhiteSpace(uentry.FNa) && !string.IsNullOrWhiteSpace(uentry.Sur));
                        if (isvalid)
                        {
                            string fullname = string.Format("{0} {1}", uentry.FNa, uentry.Sur);
                            int usercount = branchlist.Where(u => u.FirstName == fullname).Count();
                            bool hasuserinbranch = (usercount > 0);
                            if (isvalid)
                            {
                                if (hasuserinbranch)
                                {
                                    // When a person has several allocation rows, one per branch,
                                    // only the first supplies the contact fields; Take(1) lets
                                    // Single succeed however many rows match.
                                    UserDetails usritem = branchlist.Where(u => u.FirstName == fullname).Take(1).Single();
                                    userlist.Add(new UserDetails()
                                    {
                                        ID = uentry.Id,
                                        Address = usritem.Address,
                                        Email = usritem.Email,
                                        FirstName = uentry.FNa,
                                        SurName = uentry.Sur,
                                        Mobile = usritem.Mobile,
                                        Phone = usritem.Phone,
                                        Suburb = usritem.Suburb,
                                        UserName = uentry.UId,
                                        UserType = uentry.UTy,
                                        UserPassword = uentry.Psw
                                    });
                                }
                            }
                        }
                    }
                    if (userlist != null && userlist.Count > 0)
                    {
                        return userlist;
                    }
                }
            }
            // Reached both when the Usrs table is empty and when no user had a matching allocation
            // row.
            return null;
        }
        /// <summary>
        /// Re-hashes the plain password in userdetails and stores it on the user found by UserName
        /// through GetUserByUserName, which ignores case, then stamps the modification dates on
        /// that person's SalesRepLists rows. Returns a reduced UserDetails carrying the stored
        /// hash, or null when the user is unknown, the hash fails its self-check, or a save throws.
        /// </summary>
        public UserDetails UpdateUserPasswordDetails(UserDetails userdetails)
        {
            CpContext dbx = this.ClientContext;
            UserDetails userentity = userdetails;
            Data.Usr usrentry = this.GetUserByUserName(userentity.UserName);

            if (usrentry != null)
            {
                // The password is lower-cased before hashing, so "Secret1" and "secret1" produce
                // the same stored SHA512 text; CreateUserSimpleAllocation hashes the same way, so
                // both produce matching stored values.
                string passcodePin = userentity.UserPassword.ToLowerInvariant();
                string passwordText = HashValueHelper.ObtainHashValueText(passcodePin, Tool.GlobalEnumeration.HashAlgorithm.SHA512);
                // Checks the freshly produced hash against the same input before anything is
                // written; a false result leaves the stored password untouched.
                bool hassuccess = HashValueHelper.CheckHashValueText(passcodePin, Tool.GlobalEnumeration.HashAlgorithm.SHA512, passwordText);
                if (!hassuccess)
                {
                    return null;
                }
                try
                {
                    usrentry.Psw = passwordText;
                    usrentry.ModifiedDateUTC = DateTime.UtcNow;
                    usrentry.LastModified = DateTime.Now;
                    // The password is committed before the SalesRepLists timestamps and no
                    // TransactionScope spans the two saves, so if the second SubmitChanges throws,
                    // the new password stays saved while null is returned.
                    dbx.SubmitChanges();
                    string fullUserName = string.Format("{0} {1}", usrentry.FNa, usrentry.Sur);
                    // The allocation rows are found by the "FNa Sur" name and only their
                    // modification stamps change; when no row matches, the second SubmitChanges
                    // has nothing to write.
                    List<SalesRepList> allocations = dbx.SalesRepLists.Where(SalesRepListsPredicate.IsName(fullUserName)).ToList();
                    allocations.ForEach(o =>
                    {
                        o.ModifiedDateUTC = DateTime.UtcNow;
                        o.ModifiedDate = DateTime.Now;
                    });
                    dbx.SubmitChanges();
                    return new UserDetails()
                    {
                        ID = usrentry.Id,
                        UserPassword = usrentry.Psw,
                        UserName = usrentry.UId,
                        UserType = usrentry.UTy,
                        FirstName = usrentry.FNa,
                        SurName = usrentry.Sur
                    };
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Updates an existing user's name, type and SMS flag and rebuilds the person's
        /// SalesRepLists allocation rows, all inside one TransactionScope. Only FNa, Sur, UTy and
        /// UseSms are copied onto the stored row; the user id, log fields and image flag keep their
        /// stored values. Returns the merged details, or null when any step fails, in which case
        /// the scope is disposed without Complete and every change made in it is rolled back.
        /// </summary>
        public UserDetails UpdateUserSimpleAllocation(UserDetails userDetail)
        {
            CpContext dbx = this.ClientContext;
            UserDetails userDetails = userDetail;
            // This Usr is never attached to the context; it only carries the trimmed incoming
            // values, which are copied field by field onto the stored row loaded below.
            Data.Usr usentry = new Data.Usr()
            {
                Id = userDetails.ID,
                FNa = userDetails.FirstName.Trim(),
                Sur = userDetails.SurName.Trim(),
                LogoutUsr = userDetails.LogoutUser,
                LogTime = userDetails.LogTime,
                Psw = userDetails.UserPassword,
                UId = userDetails.UserName,
                UseSms = userDetails.UseSMS,
                UTy = userDetails.UserType,
                LastModified = DateTime.Now,
                ModifiedDateUTC = DateTime.UtcNow,
                ImageAvailable = userDetails.IsImageAvailable
            };
            using (TransactionScope txscope = new TransactionScope())
            {
                try
                {
                    // SingleOrDefault gives null for an unknown Id; the name read that follows
                    // then throws, and the outer catch turns that into a null result.
                    Data.Usr foundexistinguser = dbx.Usrs.Where(UsrPredicate.IdIs(usentry.Id)).SingleOrDefault();
                    string oldusernames = string.Empty;
                    if (usentry != null)
                    {
                        // The old full name is captured before the name fields change, because the
                        // existing allocation rows are still stored under it and can only be found
                        // by that value to be deleted.
                        oldusernames = string.Format("{0} {1}", foundexistinguser.FNa.Trim(), foundexistinguser.Sur.Trim());
                        foundexistinguser.FNa = usentry.FNa;
                        foundexistinguser.Sur = usentry.Sur;
                        foundexistinguser.UTy = usentry.UTy;
                        foundexistinguser.UseSms = usentry.UseSms;
                        foundexistinguser.Psw = foundexistinguser.Psw;
                        dbx.SubmitChanges();
                        string fullname = userDetails.FirstName.Trim() + " " + userDetails.SurName.Trim();
                        string Address = userDetails.Address;
                        string Suburb = userDetails.Suburb;
                        string Email = userDetails.Email;
                        string Phone = userDetails.Phone;
                        string Mobile = userDetails.Mobile;
                        // Every branch row is loaded and the person is given one allocation per
                        // branch, not only the branches they had before, so after this call the
                        // user is allocated to all branches.
                        List<SalesRepList> fullallocationlist = dbx.SalesRepLists.Where(SalesRepListsPredicate.IsBranch()).ToList();
                        bool hasbranchaloocation = (fullallocationlist != null && fullallocationlist.Count > 0);
                        if (hasbranchaloocation)
                        {
                            //user may have multiple branch allocation
                            List<SalesRepList> currentlist = dbx.SalesRepLists.Where(SalesRepListsPredicate.IsNotBranch()).Where(SalesRepListsPredicate.IsName(oldusernames)).ToList();
                            // Old allocation rows are deleted and then re-created under the new
                            // name instead of being renamed in place, so the name change and the
                            // allocation rebuild happen in one pass.
                            if (currentlist != null && currentlist.Count > 0)
                            {
                                try
                                {
                                    dbx.SalesRepLists.DeleteAllOnSubmit(currentlist);
                                    dbx.SubmitChanges();
                                }
                                catch
                                {
                                    txscope.Dispose();
                                    return null;
                                }
                            }
                            List<SalesRepList> allocationinserts = new List<SalesRepList>();
                            // i marks the first insert: with branch rows for codes A, B and C in
                            // the order returned, only the new row for A gets DefaultBranch true.
                            // Address is trimmed while these rows are built, so a null Address
                            // throws and the call ends with a null result.
                            int i = 0;
                            foreach (SalesRepList eitem in fullallocationlist)
                            {
                                allocationinserts.Add(new SalesRepList()
                                {
                                    Name = fullname,
                                    Address = userDetails.Address.Trim(),
                                    Suburb = userDetails.Suburb,
                                    PCode = eitem.PCode,
                                    HPhone = userDetails.Phone,
                                    Mobile = userDetails.Mobile,
                                    Email = userDetails.Email,
                                    SmsUser = string.Empty,
                                    SmsPassword = string.Empty,
                                    Fax = null,
                                    DefaultBranch = (i == 0) ? true : false,
                                    Discontinued = false,
                                    TillCount = 0,
                                    TillPrefix = string.Empty,
                                    CreateDate = DateTime.Now,
                                    ModifiedDate = DateTime.Now,
                                    ModifiedDateUTC = DateTime.UtcNow
                                });
                                i++;
                            }
                            if (allocationinserts != null && allocationinserts.Count > 0)
                            {
                                try
                                {
                                    dbx.SalesRepLists.InsertAllOnSubmit(allocationinserts);
                                    dbx.SubmitChanges();
                                }
                                catch
                                {
                                    txscope.Dispose();
                                    return null;
                                }
                            }
                        }
                        else
                        {
                            //no allocation update only salereps
                            SalesRepList saleperson = new SalesRepList()
                            {
                                PCode = string.Empty,
                                Name = fullname,
                                Address = userDetails.Address,
                                Suburb = userDetails.Suburb,
                                Email = userDetails.Email,
                                HPhone = userDetails.Phone,
                                Mobile = userDetails.Mobile,
                                Discontinued = false,
                                CreateDate = DateTime.Now,
                                ModifiedDate = DateTime.Now,
                                ModifiedDateUTC = DateTime.UtcNow
                            };
                            // Without any branch rows the person gets a single contact row with an
                            // empty PCode; rows already stored under the old name are not removed
                            // on this path.
                            try
                            {
                                dbx.SalesRepLists.InsertOnSubmit(saleperson);
                                dbx.SubmitChanges();
                            }
                            catch
                            {
                                txscope.Dispose();
                                return null;
                            }
                        }
                        try
                        {
                            // Complete marks the scope to commit when the using block disposes it;
                            // nothing written above is final before then.
                            txscope.Complete();
                            return new UserDetails()
                            {
                                ID = foundexistinguser.Id,
                                UserPassword = foundexistinguser.Psw,
                                UserName = foundexistinguser.UId,
                                UserType = foundexistinguser.UTy,
                                FirstName = foundexistinguser.FNa,
                                SurName = foundexistinguser.Sur,
                                Address = Address,
                                Suburb = Suburb,
                                Email = Email,
                                Mobile = Mobile,
                                Phone = Phone,
                                LogoutUser = foundexistinguser.LogoutUsr,
                                LogTime = foundexistinguser.LogTime,
                                UseSMS = foundexistinguser.UseSms,
                                IsImageAvailable = foundexistinguser.ImageAvailable
                            };
                        }
                        catch (Exception)
                        {
                            txscope.Dispose();
                        }
                    }
                    return null;
                }
                catch (Exception)
                {
                    // Disposing the scope without Complete rolls back every SubmitChanges made
                    // inside it.
                    txscope.Dispose();
                }
                return null;
            }
        }

        /// <summary>
        /// Stores passwordtexthash as given, without hashing it again, and marks the user active,
        /// so the caller supplies the final stored value. Returns the tracked Usr after saving, or
        /// null for an unknown record id.
        /// </summary>
        public Data.Usr UpdateUserPasswordbyuserRecordNumber(int userrecordid,string passwordtexthash)
        {
            CpContext dbx = this.ClientContext;
            Data.Usr usrentry = dbx.Usrs.Where(i => i.Id == userrecordid).SingleOrDefault();
            if (usrentry != null && usrentry.Id > 0)
            {
                usrentry.UserActive = true;
                usrentry.Psw = passwordtexthash;
                dbx.SubmitChanges();
                return usrentry;
            }
            return null;
        }

        /// <summary>
        /// Creates a user with a hashed password and allocates the person to every branch row,
        /// writing the user, its AddUser log entry, the allocation rows and their log entries
        /// inside one TransactionScope. Any failure disposes the scope without Complete, so none of
        /// these rows is kept, and null is returned. On success the returned details carry the
        /// stored hash, not the plain password.
        /// </summary>
        public UserDetails CreateUserSimpleAllocation(UserDetails userDetails)
        {
            CpContext dbx = this.ClientContext;
            UserDetails userinformation = userDetails;
            // Lower-cased and then SHA512-hashed exactly as in UpdateUserPasswordDetails, so both
            // methods store the same text for the same password.
            string passcodePin = userinformation.UserPassword.ToLowerInvariant();
            string passwordText = HashValueHelper.ObtainHashValueText(passcodePin, Tool.GlobalEnumeration.HashAlgorithm.SHA512);
            bool hassuccess = HashValueHelper.CheckHashValueText(passcodePin, Tool.GlobalEnumeration.HashAlgorithm.SHA512, passwordText);
            if (!hassuccess)
            {
                return null;
            }
            // userentity.Id is read again after SubmitChanges, both for the log details and for
            // the result returned at the end.
            Data.Usr userentity = new Usr()
            {
                Id = userinformation.ID,
                FNa = userinformation.FirstName.Trim(),
                Sur = userinformation.SurName.Trim(),
                LogoutUsr = userinformation.LogoutUser,
                LogTime = userinformation.LogTime,
                Psw = passwordText,
                UId = userinformation.UserName,
                UseSms = userinformation.UseSMS,
                UTy = userinformation.UserType,
                CreatedDate = DateTime.Now,
                LastModified = null,
                ImageAvailable = false,
                ModifiedDateUTC = DateTime.UtcNow
            };

            using (TransactionScope txscope = new TransactionScope())
            {
                try
                {
                    dbx.Usrs.InsertOnSubmit(userentity);
                    dbx.SubmitChanges();
                    // The log row is built from the user after it has been saved, so
                    // UserLogDetails sees the stored Id. A blank screen, branch or super-user
                    // value becomes an empty string and a blank acting user becomes "api".
                    Data.LogFile loguser = LogActivityExtension.LogEntryAction(LogAction.AddUser, !string.IsNullOrWhiteSpace(this.screenname) ? this.screenname : string.Empty, LogActivityExtension.UserLogDetails(userentity), Tool.GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(this.username) ? this.username : "api", !string.IsNullOrWhiteSpace(this.branchcode) ? this.branchcode : string.Empty, !string.IsNullOrWhiteSpace(this.superuserid) ? this.superuserid : string.Empty);

                    if (loguser != null)
                    {
                        dbx.LogFiles.InsertOnSubmit(loguser);
                        dbx.SubmitChanges();
                    }
                }
                catch (Exception)
                {
                    txscope.Dispose();
                    return null;
                }
                // now we add the sales rep list if sales arrangement availabe for this person
                string usernameespace = string.Format("{0} {1}", userinformation.FirstName.Trim() , userinformation.SurName.Trim());
                // Contact fields are kept in locals so the result echoes the caller's values even
                // though the allocation rows store a trimmed Address.
                string Address = userinformation.Address;
                string Suburb = userinformation.Suburb;
                string Email = userinformation.Email;
                string Phone = userinformation.Phone;
                string Mobile = userinformation.Mobile;
                // Uses the same rebuild as UpdateUserSimpleAllocation: non-branch rows already
                // stored under this name are deleted first, then one row per branch is inserted
                // with only the first marked DefaultBranch. Deleting first keeps a re-created
                // person from ending up with two rows for the same branch.
                List<SalesRepList> fullallocationlist = dbx.SalesRepLists.Where(SalesRepListsPredicate.IsBranch()).ToList();
                bool hasbranchaloocation = (fullallocationlist != null && fullallocationlist.Count > 0);
                if (hasbranchaloocation)
                {
                    //user may have multiple branch allocation
                    List<SalesRepList> currentlist = dbx.SalesRepLists.Where(SalesRepListsPredicate.IsNotBranch()).Where(SalesRepListsPredicate.IsName(usernameespace)).ToList();
                    if (currentlist != null && currentlist.Count > 0)
                    {
                        try
                        {
                            dbx.SalesRepLists.DeleteAllOnSubmit(currentlist);
                            dbx.SubmitChanges();
                        }
                        catch
                        {
                            txscope.Dispose();
                            return null;
                        }
                    }
                    List<SalesRepList> allocationinserts = new List<SalesRepList>();
                    int i = 0;
                    foreach (SalesRepList eitem in fullallocationlist)
                    {
                        allocationinserts.Add(new SalesRepList()
                        {
                            Name = usernameespace,
                            Address = userinformation.Address.Trim(),
                            Suburb = userinformation.Suburb,
                            PCode = eitem.PCode,
                            HPhone = userinformation.Phone,
                            Mobile = userinformation.Mobile,
                            Email = userinformation.Email,
                            SmsUser = string.Empty,
                            SmsPassword = string.Empty,
                            Fax = null,
                            DefaultBranch = (i == 0) ? true : false,
                            Discontinued = false,
                            TillCount = 0,
                            TillPrefix = string.Empty,
                            CreateDate = DateTime.Now,
                            ModifiedDate = DateTime.Now,
                            ModifiedDateUTC = DateTime.UtcNow
                        });
                        i++;
                    }
                    if (allocationinserts != null && allocationinserts.Count > 0)
                    {
                        try
                        {
                            dbx.SalesRepLists.InsertAllOnSubmit(allocationinserts);
                            dbx.SubmitChanges();
                            //log statement
                            List<UserLogActivity> loglist = LogActivityExtension.UserRepresentativeDetailLog(allocationinserts, LogAction.AddSalesRepresentative, !string.IsNullOrWhiteSpace(this.username) ? this.username : string.Empty, Tool.GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.Add.ToString(), !string.IsNullOrWhiteSpace(this.superuserid) ? this.superuserid: string.Empty, !string.IsNullOrWhiteSpace(this.branchcode) ? this.branchcode : string.Empty);
                            // The allocation log entries are built from the inserted rows and
                            // converted to LogFile rows; a null from either helper skips logging
                            // without failing the create.
                            if (loglist != null)
                            {
                                List<Data.LogFile> loglistitems = LogActivityExtension.LogFileListByUserActivityList(loglist);
                                if (loglistitems != null)
                                {
                                    dbx.LogFiles.InsertAllOnSubmit(loglistitems);
                                    dbx.SubmitChanges();
                                }
                            }
                        }
                        catch
                        {
                            txscope.Dispose();
                            return null;
                        }
                    }
                }
                else
                {
                    //no allocation update only salereps
                    SalesRepList saleperson = new SalesRepList()
                    {
                        PCode = string.Empty,
                        Name = usernameespace,
                        Address = userinformation.Address,
                        Suburb = userinformation.Suburb,
                        Email = userinformation.Email,
                        HPhone = userinformation.Phone,
                        Mobile = userinformation.Mobile,
                        Discontinued = false,
                        CreateDate = DateTime.Now,
                        ModifiedDate = DateTime.Now,
                        ModifiedDateUTC = DateTime.UtcNow
                    };
                    // Without branch rows the person still gets one contact row with an empty
                    // PCode, so the contact details are stored under the person's full name.
                    try
                    {
                        dbx.SalesRepLists.InsertOnSubmit(saleperson);
                        dbx.SubmitChanges();
                    }
                    catch
                    {
                        txscope.Dispose();
                        return null;
                    }
                }
                try
                {
                    // Complete is called before the result is built; the commit itself happens
                    // when the using block disposes the scope.
                    txscope.Complete();
                    return new UserDetails()
                    {
                        ID = userentity.Id,
                        UserPassword = userentity.Psw,
                        UserName = userentity.UId,
                        UserType = userentity.UTy,
                        FirstName = userentity.FNa,
                        SurName = userentity.Sur,
                        Address = Address,
                        Suburb = Suburb,
                        Email = Email,
                        Mobile = Mobile,
                        Phone = Phone,
                        LogoutUser = userentity.LogoutUsr,
                        LogTime = userentity.LogTime,
                        UseSMS = userentity.UseSms,
                        IsImageAvailable = userentity.ImageAvailable
                    };
                }
                catch (Exception)
                {
                    txscope.Dispose();
                }
                return null;
            }
        }

        /// <summary>
        /// Inserts a user, creates or updates SalesRepList rows for the branches named in
        /// BranchAlocation, seeds zero pay rates for every timesheet category, then returns the
        /// user with the branches found afterwards. No TransactionScope is used, so each
        /// SubmitChanges commits on its own and a later failure leaves the earlier rows in place.
        /// The password is stored exactly as supplied, while CreateUserSimpleAllocation hashes it.
        /// </summary>
        public UserDetails CreateUser(UserDetails userinformation)
        {

            CpContext dbx = this.ClientContext;
            UserDetails userdetail = userinformation;
            // hasbranchalloction is 1 when at least one branch is supplied, and hassingle selects
            // the single-branch path: one entry updates or inserts the person's only row, while
            // several entries are matched branch by branch.
            int hasbranchalloction = (userdetail.BranchAlocation != null && userdetail.BranchAlocation.Any()) ? 1 : 0;
            bool hassingle = userdetail.BranchAlocation != null && userdetail.BranchAlocation.Count() == 1;
            Data.Usr usrentry = new Data.Usr()
            {
                FNa = userdetail.FirstName.Trim(),
                Sur = userdetail.SurName.Trim(),
                UId = userdetail.UserName,
                Psw = userdetail.UserPassword,
                UTy = userdetail.UserType,
                LogTime = default(DateTime?),
                LogoutUsr = userdetail.LogoutUser,
                UseSms = userdetail.UseSMS
            };
            // The user row is committed first, so usrentry.Id is available for the result built at
            // the end.
            dbx.Usrs.InsertOnSubmit(usrentry);
            dbx.SubmitChanges();
            // This full name is the key for the allocation rows and the pay-rate rows written
            // below.
            string usrfullname = string.Format("{0} {1}", userdetail.FirstName.Trim(), userdetail.SurName);
            if (hasbranchalloction != 0)
            {
                if (hassingle)
                {
                    UserBranchAlocation useralocation = userdetail.BranchAlocation[0];
                    // With one branch, the person's existing row found by SalesrepNameExists is
                    // moved to that branch and refreshed; SingleOrDefault throws when more than
                    // one row matches the name.
                    SalesRepList srep = dbx.SalesRepLists.Where(SalesRepListsPredicate.SalesrepNameExists(usrfullname)).SingleOrDefault();
                    if (srep != null)
                    {
                        srep.PCode = useralocation.BranchCode;
                        srep.Name = usrfullname;
                        srep.Address = userdetail.Address;
                        srep.Suburb = userdetail.Suburb;
                        srep.Email = userdetail.Email;
                        srep.HPhone = userdetail.Phone;
                        dbx.SubmitChanges();
                    }
                    else
                    {
                        //insert it 
                        SalesRepList srepentry = new SalesRepList()
                        {
                            PCode = useralocation.BranchCode,
                            Name = usrfullname,
                            Address = userdetail.Address,
                            Suburb = userdetail.Suburb,
                            Email = userdetail.Email,
                            HPhone = userdetail.Phone,
                            CreateDate = DateTime.Now,
                            ModifiedDate = DateTime.Now,
                            Discontinued = false
                        };
                        dbx.SalesRepLists.InsertOnSubmit(srepentry);
                        dbx.SubmitChanges();
                    }
                }
                else
                {
                    // With several branches, each branch code is matched against the person's rows
                    // loaded into memory: a row already at that code is refreshed, otherwise a new
                    // row is inserted. Rows at branch codes that are not in the list are left as
                    // they are.
                    foreach (UserBranchAlocation branchItem in userdetail.BranchAlocation)
                    {
                        //now we try to do cehcking
                        SalesRepList srep = dbx.SalesRepLists.Where(SalesRepListsPredicate.SalesrepNameExists(usrfullname)).ToList().Where(o => o.PCode == branchItem.BranchCode).SingleOrDefault();
                        if (srep != null)
                        {
                            srep.PCode = branchItem.BranchCode;
                            srep.Name = usrfullname;
                            srep.Address = userdetail.Address;
                            srep.Email = userdetail.Email;
                            srep.Suburb = userdetail.Suburb;
                            srep.HPhone = userdetail.Phone;
                            srep.ModifiedDate = DateTime.Now;
                            srep.CreateDate = DateTime.Now;
                            dbx.SubmitChanges();
                        }
                        else
                        {
                            //insert it 
                            SalesRepList srepentry = new SalesRepList()
                            {
                                PCode = branchItem.BranchCode,
                                Name = usrfullname,
                                Address = userdetail.Address,
                                Suburb = userdetail.Suburb,
                                Email = userdetail.Email,
                                HPhone = userdetail.Phone,
                                CreateDate = DateTime.Now,
                                ModifiedDate = DateTime.Now,
                                Discontinued = false
                            };
                            dbx.SalesRepLists.InsertOnSubmit(srepentry);
                            dbx.SubmitChanges();
                        }
                    }
                }
            }
            else
            {
                //first check repname exists
                bool repexists = dbx.SalesRepLists.Where(i => SqlMethods.Like(i.Name, usrfullname)).SingleOrDefault() != null;
                // repexists came from a SQL LIKE through SqlMethods.Like, so % and _ in the name
                // act as wildcards, and more than one matching row throws in SingleOrDefault. A
                // contact row with an empty PCode is inserted only when nothing matched.
                if (!repexists)
                {
                    SalesRepList srepentry = new SalesRepList()
                    {
                        PCode = string.Empty,
                        Name = usrfullname,
                        Address = userdetail.Address,
                        Suburb = userdetail.Suburb,
                        Email = userdetail.Email,
                        HPhone = userdetail.Phone,
                        Mobile = userdetail.Mobile,
                        Discontinued = false,
                        CreateDate = DateTime.Now,
                        ModifiedDate = DateTime.Now
                    };
                    dbx.SalesRepLists.InsertOnSubmit(srepentry);
                    dbx.SubmitChanges();
                }
            }
            // Seeds a zero pay-rate row for each timesheet category this name has none for; the
            // true or false result is not used here.
            if (!string.IsNullOrWhiteSpace(usrfullname))
            {
                this.PayCategoryForUserByEmployeeName(usrfullname);
            }
            // The result is built only when the insert produced a positive Id.
            if (usrentry.Id > 0)
            {
                UserDetails udetails = new UserDetails()
                {
                    ID = usrentry.Id,
                    FirstName = usrentry.FNa,
                    SurName = usrentry.Sur,
                    UserName = usrentry.UId,
                    UserType = usrentry.UTy,
                    UserPassword = usrentry.Psw
                };
                //setting branchallocation detail
                IList<SalesRepList> salesrepallocatedlist = this.getBranchListAllocatedForEmployeeByFullName(usrfullname);
                // All branch rows are loaded once and matched in memory against each allocation's
                // PCode below.
                IList<Branch> overallbranch = this.GetAllBranchInformation();
                bool haschildallocation = salesrepallocatedlist != null && salesrepallocatedlist.Any();
                // Returns null when the person ends up with no allocation rows, even though the
                // user row was already created.
                if (haschildallocation)
                {
                    // Contact fields come from the first allocation row the query returns.
                    SalesRepList srepitem = salesrepallocatedlist[0];
                    udetails.Address = srepitem.Address;
                    udetails.Suburb = srepitem.Suburb;
                    udetails.Phone = srepitem.HPhone;
                    udetails.Mobile = srepitem.Mobile;
                    udetails.Email = srepitem.Email;
                    List<SalesRepList> filteredlist = salesrepallocatedlist.Where(i => !string.IsNullOrEmpty(i.PCode)).ToList();
                    List<UserBranchAlocation> bracodealocation = new List<UserBranchAlocation>();
                    foreach (SalesRepList vitem in filteredlist)
                    {
                        // SingleOrDefault needs each branch code to appear on at most one branch
                        // row; codes with no branch row are dropped, so an allocation to an
                        // unknown code is absent from the result.
                        Branch foundbranchentry = overallbranch.Where(o => o.Code == vitem.PCode).SingleOrDefault();
                        if (foundbranchentry != null)
                        {
                            bracodealocation.Add(new UserBranchAlocation()
                            {
                                BranchCode = foundbranchentry.Code,
                                BranchName = foundbranchentry.Name
                            });
                        }
                    }
                    // An empty branch list is reported as null, as GetCompanyUserBranchAllocation
                    // does.
                    udetails.BranchAlocation = bracodealocation.Any() ? bracodealocation : null;
                    return udetails;

                }
            }
            return null;
        }

        /// <summary>
        /// Makes sure the named employee has a TimeSheetEmpPayRate row for every TimeSheetCat,
        /// adding rows with PayRate 0 for the categories that have none. Returns true only when at
        /// least one row was inserted: with three categories and one existing rate, two rows are
        /// added and true is returned; when all exist, or there are no categories, nothing is
        /// written and false is returned.
        /// </summary>
        private bool PayCategoryForUserByEmployeeName(string employeename)
        {
            CpContext dbx = this.ClientContext;
            List<TimeSheetEmpPayRate> timesheetcolections = new List<TimeSheetEmpPayRate>();
            List<TimeSheetCat> timesheetcolect = dbx.TimeSheetCategory.ToList();
            if (timesheetcolect.Any())
            {
                foreach (TimeSheetCat titem in timesheetcolect)
                {
                    // Each category costs one query, and SingleOrDefault throws when the employee
                    // already has two rows for the same category. The name and category are
                    // compared as given, while the new rows store trimmed values.
                    TimeSheetEmpPayRate empdetail = dbx.TimeSheetEmpPayRate.Where(o => (o.EmployeeName.Equals(employeename) && o.TimeSheetCat.Equals(titem.TSCat))).SingleOrDefault();
                    bool hasempdetail = (empdetail != null && empdetail.ID > 0);
                    if (!hasempdetail)
                    {
                        timesheetcolections.Add(
                            new TimeSheetEmpPayRate()
                            {
                                TimeSheetCat = titem.TSCat.Trim(),
                                EmployeeName = employeename.Trim(),
                                PayRate = 0.0m,
                                MemberOfCatName = string.Empty,
                                Defaulthours = false,
                                DateModified = DateTime.Now
                            });
                    }
                }
                if (timesheetcolections.Any())
                {
                    dbx.TimeSheetEmpPayRate.InsertAllOnSubmit(timesheetcolections);
                    dbx.SubmitChanges();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Creates a UserGrp with only its description set and returns it after SubmitChanges.
        /// Returns null when the query already finds a group with this description; two existing
        /// groups with it make SingleOrDefault throw.
        /// </summary>
        public UserGrp CreateUserGroup(string name)
        {
            CpContext dbx = this.ClientContext;

            if (dbx.UserGrps.Where(g => g.GroupDescription == name).SingleOrDefault() != null)
            {
                return null;
            }

            UserGrp group = new UserGrp();
            group.GroupDescription = name;

            dbx.UserGrps.InsertOnSubmit(group);
            dbx.SubmitChanges();

            return group;
        }

        /// <summary>
        /// Delete user by username
        /// </summary>
        /// <param name="userName">Username</param>
        /// <returns>True for OK, False for fail</returns>
        public bool DeleteUserByUserName(string userName)
        {
            CpContext dbx = this.ClientContext;
            // Every delete and log insert below runs in this scope; any exception disposes it
            // before Complete, so the user row, its allocation rows and all log rows are rolled
            // back together.
            using (TransactionScope ps = new TransactionScope())
            {
                try
                {
                    // SingleOrDefault throws on duplicate user names, which the outer catch turns
                    // into false.
                    Data.Usr userentry = dbx.Usrs.Where(UsrPredicate.UsernameIs(userName)).SingleOrDefault();
                    if (userentry != null && userentry.Id > 0)
                    {
                        // The full name is taken before the delete because it is the key to the
                        // person's allocation rows, which are removed afterwards.
                        string usercaption = string.Format("{0} {1}", userentry.FNa, userentry.Sur);
                        try
                        {
                            dbx.Usrs.DeleteOnSubmit(userentry);
                            dbx.SubmitChanges();
                            // The delete summary records the removed user's Id, which is still
                            // readable on the in-memory entity after the row is deleted.
                            DeleteLogEntryDataSummary loguser = LogActivityExtension.LogDeleteSummary(userentry.Id, Tool.GlobalEnumeration.GlobalEnumerationSettings.DeleteTableLogAction.UserDetails);
                            if (loguser != null)
                            {
                                dbx.DeleteLogEntryDataSummary.InsertOnSubmit(loguser);
                                dbx.SubmitChanges();
                            }
                            // The log text is built from the deleted entity; a blank acting user
                            // becomes "api" and a blank branch or super-user id becomes an empty
                            // string.
                            LogFile logfileentry = LogActivityExtension.LogEntryAction(LogAction.UserDelete, Tool.GlobalEnumeration.GlobalEnumerationSettings.ScreenType.UserMaintenance, LogActivityExtension.UserLogDetails(userentry), Tool.GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.Delete,!string.IsNullOrWhiteSpace(this.username) ? this.username : "api", !string.IsNullOrWhiteSpace(this.branchcode) ? this.branchcode : "" , !string.IsNullOrWhiteSpace(this.superuserid) ? this.superuserid : "");
                            bool userentryproceed = (logfileentry != null);
                            if (userentryproceed)
                            {
                                dbx.LogFiles.InsertOnSubmit(logfileentry);
                                dbx.SubmitChanges();
                            }
                            //delete the sales rep
                            List<SalesRepList> slreplist = dbx.SalesRepLists.Where(SalesRepListsPredicate.IsName(usercaption)).Where(SalesRepListsPredicate.IsNotBranch()).ToList();
                            // Only the non-branch rows under the person's name are deleted; branch
                            // rows are left alone.
                            if (slreplist != null && slreplist.Count > 0)
                            {
                                dbx.SalesRepLists.DeleteAllOnSubmit(slreplist);
                                dbx.SubmitChanges();
                                //log statements
                                List<UserLogActivity> loglist = LogActivityExtension.UserRepresentativeDetailLog(slreplist, LogAction.DeleteSalesRepresentative, !string.IsNullOrWhiteSpace(this.username) ? this.username : string.Empty, Tool.GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.Delete.ToString(), !string.IsNullOrWhiteSpace(this.superuserid) ? this.superuserid : string.Empty, !string.IsNullOrWhiteSpace(this.branchcode) ? this.branchcode : "");
                                if (loglist != null && loglist.Count > 0)
                                {
                                    List<LogFile> loglistitems = LogActivityExtension.LogFileListByUserActivityList(loglist);
                                    if (loglistitems != null && loglistitems.Count > 0)
                                    {
                                        dbx.LogFiles.InsertAllOnSubmit(loglistitems);
                                        dbx.SubmitChanges();
                                    }
                                }

                                // LogDeletedSummary builds summary entries for the removed
                                // allocation rows, which are inserted into
                                // DeleteLogEntryDataSummary in the same scope.
                                IList<DeleteLogEntryDataSummary> deletelogentries = LogActivityExtension.LogDeletedSummary(slreplist, Tool.GlobalEnumeration.GlobalEnumerationSettings.DeleteTableLogAction.SalesRepresentative);
                                bool deletedentities = (deletelogentries != null && deletelogentries.Count > 0);
                                if (userentryproceed)
                                {
                                    dbx.DeleteLogEntryDataSummary.InsertAllOnSubmit(deletelogentries);
                                    dbx.SubmitChanges();
                                }
                            }
                            // Complete is reached only after every step has succeeded; a user name
                            // that matches nothing returns false without changing anything.
                            ps.Complete();
                            return true;

                        }
                        catch (Exception)
                        {
                            if (ps != null)
                            {
                                ps.Dispose();
                            }
                            return false;
                        }
                    }
                    return false;

                }
                catch (Exception)
                {
                    if (ps != null)
                    {
                        ps.Dispose();
                    }
                    return false;
                }
            }
        }

        //this is for production log processing
        internal List<UserLogActivity> UserRepresentativeDetailLog(List<SalesRepList> repInformation, LogAction actionname)
        {
            // Builds one UserLogActivity per allocation row with the acting user fixed as "Api"
            // and the screen fixed to UserMaintenance, whereas
            // LogActivityExtension.UserRepresentativeDetailLog takes the user, reason, super-user
            // and branch as arguments.
            List<UserLogActivity> ulog = new List<UserLogActivity>();
            foreach (SalesRepList repsingle in repInformation)
            {
                ulog.Add(new UserLogActivity()
                {
                    UserName = "Api",
                    Action = System.Enum.GetName(typeof(LogAction), actionname).SeparateCamelCase(" "),
                    BranchCode = string.Empty,
                    Reason = string.Empty,
                    ScreenName = Enum.GetName(typeof(Tool.GlobalEnumeration.GlobalEnumerationSettings.ScreenType), Tool.GlobalEnumeration.GlobalEnumerationSettings.ScreenType.UserMaintenance).SeparateCamelCase(" "),
                    Details = this.SalesRepresentativeDetailLog(repsingle)
                });
            }
            return ulog;
        }

        internal string SalesRepresentativeDetailLog(SalesRepList repsingle)
        {
            // Concatenates labelled fields, each followed by a space and PaddingRightSpace3, into
            // one line of text.
            StringBuilder detailbuilder = new StringBuilder();

            detailbuilder.AppendFormat("Record id: {0} {1}", repsingle.Code, Tool.GlobalEnumeration.GlobalEnumerationSettings.PaddingRightSpace3);
            detailbuilder.AppendFormat("Name : {0} {1}", repsingle.Name, Tool.GlobalEnumeration.GlobalEnumerationSettings.PaddingRightSpace3);
            detailbuilder.AppendFormat("Branch Code: {0} {1}", repsingle.PCode, Tool.GlobalEnumeration.GlobalEnumerationSettings.PaddingRightSpace3);
            detailbuilder.AppendFormat("Xero Employee id: {0} {1}", repsingle.XeroEmployeeID, Tool.GlobalEnumeration.GlobalEnumerationSettings.PaddingRightSpace3);
            return detailbuilder.ToString();
        }

        internal string UserLogDetails(Usr userdetails)
        {
      
            // A blank first name or surname is replaced by an empty string, so a user with only
            // the first name "First" yields "First " with a trailing space in the name field.
            StringBuilder detailbuilder = new StringBuilder();
            detailbuilder.AppendFormat("Record id: {0} {1}", userdetails.Id, Tool.GlobalEnumeration.GlobalEnumerationSettings.PaddingRightSpace3);
            detailbuilder.AppendFormat("User id: {0} {1}", userdetails.UId, Tool.GlobalEnumeration.GlobalEnumerationSettings.PaddingRightSpace3);
            detailbuilder.AppendFormat("User Full Name  id: {0} {1}", ((string.IsNullOrWhiteSpace(userdetails.FNa) ? "" : userdetails.FNa) + " " + (string.IsNullOrWhiteSpace(userdetails.Sur) ? "" : userdetails.Sur)), Tool.GlobalEnumeration.GlobalEnumerationSettings.PaddingRightSpace3);
            detailbuilder.AppendFormat("Record id: {0} {1}", (string.IsNullOrWhiteSpace(userdetails.UTy) ? "" : userdetails.UTy), Tool.GlobalEnumeration.GlobalEnumerationSettings.PaddingRightSpace3);
            return detailbuilder.ToString();
        }

        /// <summary>
        /// Deletes a user group and its UserAccess rows. Users name their group in UTy, so the
        /// delete is refused while any user's UTy equals the name ignoring case; that case throws
        /// CpException before any transaction starts. Otherwise returns true after committing, or
        /// false after any failure, with all changes rolled back.
        /// </summary>
        public bool DeleteUserGroup(string name)
        {
            // Check if there are any users in that group
            CpContext dbx = this.ClientContext;
            if (dbx.Usrs.Where(u => u.UTy.ToLower() == name.ToLower()).Count() > 0)
            {
                throw new CpException(string.Format("There are users associated " +
                    "with the group '{0}'", name));
            }

            // Access rows are deleted even when no UserGrps row has that description, so the call
            // also clears access rows that point at a name with no group.
            using (TransactionScope txscope = new TransactionScope())
            {
                try
                {

                    // Matched on the exact GroupDescription; duplicates make SingleOrDefault
                    // throw, which ends in false.
                    UserGrp group = dbx.UserGrps
                    .Where(g => g.GroupDescription == name)
                    .SingleOrDefault();
                    if (group != null)
                    {
                        dbx.UserGrps.DeleteOnSubmit(group);
                        dbx.SubmitChanges();
                        //log the action
                        DeleteLogEntryDataSummary loguser = LogActivityExtension.LogDeleteSummary(group.Code, Tool.GlobalEnumeration.GlobalEnumerationSettings.DeleteTableLogAction.UserGroup);
                        // The delete summary and log entry are built from the in-memory group
                        // after the delete, so group.Code still holds the removed key.
                        LogFile logfileentry = LogActivityExtension.LogEntryAction(LogAction.DeleteUserGroup, !string.IsNullOrWhiteSpace(this.screenname) ? this.screenname : string.Empty, LogActivityExtension.UserGroupLogDetails(group), Tool.GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.Delete, !string.IsNullOrWhiteSpace(this.username) ? this.username : string.Empty, !string.IsNullOrWhiteSpace(this.branchcode) ? this.branchcode : string.Empty, !string.IsNullOrWhiteSpace(this.superuserid) ? this.superuserid : string.Empty);
                        if (logfileentry != null)
                        {
                            dbx.LogFiles.InsertOnSubmit(logfileentry);
                            dbx.SubmitChanges();
                        }
                        if (loguser != null)
                        {
                            dbx.DeleteLogEntryDataSummary.InsertOnSubmit(loguser);
                            dbx.SubmitChanges();
                        }
                    }
                    //Delete User Access instances
                    List<Data.UserAccess> accesses = dbx.UserAccess
                        .Where(a => a.GroupName == name)
                        .ToList();
                    if (accesses != null && accesses.Count > 0)
                    {
                        foreach (Data.UserAccess access in accesses)
                        {
                            dbx.UserAccess.DeleteOnSubmit(access);
                        }
                        dbx.SubmitChanges();
                    }
                    txscope.Complete();
                    return true;
                }
                catch (Exception)
                {
                    // Returning from inside the using block disposes the scope without Complete,
                    // so any partial deletes are rolled back.
                    return false;
                }
            }
        }


        #region AppSettings

        /// <summary>
        /// Returns every WebUsers row, or null when the table is empty.
        /// </summary>
        public List<WebUsers> GetCompanyList()
        {
            List<WebUsers> dens = Context.WebUsers.ToList();
            if (dens != null && dens.Count > 0)
            {
                return dens;
            }
            return null;
        }

        /// <summary>
        /// Finds the company by login code through WebUsersPredicate.LoginCodeIs; a row whose Id is
        /// not above zero is treated as not found, and more than one match throws.
        /// </summary>
        public WebUsers getCompanyName(string logincode)
        {
            WebUsers wentry = Context.WebUsers.Where(WebUsersPredicate.LoginCodeIs(logincode)).SingleOrDefault();

            bool isexists = wentry != null && wentry.Id > 0;
            if (!isexists)
            {
                return null;
            }
            return wentry;
        }
        public bool RestrictCompanyFromLogin(string logincode)
        {
            // Matches the login code ignoring case; Single requires exactly one match and throws
            // otherwise, so an unknown code ends in an exception.
            WebUsers webentry = Context.WebUsers.Where(u => u.LoginCode.ToLower() == logincode.ToLower()).Single();
            if (webentry != null)
            {
                webentry.DenyLogin = true; // if deny login is true , no login will be permitted ,user will not be able to logins
                Context.SubmitChanges();
                return true;
            }
            return false;

        }


        #endregion


        #region Users and branches

        /// <summary>
        /// Users that have a LogTime, sorted by first name and then surname. Login sets LogTime and
        /// every Logout overload clears it, so this lists the users currently marked as logged in.
        /// </summary>
        public List<Usr> GetAllOnlineUsers()
        {
            return ClientContext.Usrs.OrderBy(u => u.FNa)
                        .ThenBy(u => u.Sur)
                        .Where(u => u.LogTime.HasValue == true)
                        .ToList();
        }

        /// <summary>
        /// Returns true when UsrPredicate.IsGroupExists matches at least one user. The name first
        /// goes to ThrowIfNullOrEmpty with ArgumentException as its type before any query runs.
        /// </summary>
        public bool ValidateIfUsersAllocatedForGroup(string usergroupname)
        {
            usergroupname.ThrowIfNullOrEmpty<ArgumentException>("group name is null or empty");
            CpContext dbx = this.ClientContext;
            using (CreateNoLockTransaction())
            {
                return (dbx.Usrs.Where(UsrPredicate.IsGroupExists(usergroupname)).Count() > 0) ? true : false;
            }
        }

        public List<UserGrp> GetAllUserGroups()
        {

            return ClientContext.UserGrps.Select(u => u).ToList();
        }


        /// <summary>
        /// Branch rows are the SalesRepLists rows selected by IsBranch, projected into Branch
        /// records.
        /// </summary>
        public IList<Branch> GetAllBranchInformation()
        {
            return ClientContext.SalesRepLists.Where(SalesRepListsPredicate.IsBranch()).Select(SalesRepListsSelector.GetAllSalesRepallocation()).ToList();
        }

        /// <summary>
        /// Finds a person's active row at one branch; SingleOrDefault throws when the person has
        /// two active rows with the same code.
        /// </summary>
        public SalesRepList getSalesRepByName(string fullname, string branchcode)
        {
            return ClientContext.SalesRepLists.Where(salerep => salerep.Name == fullname && salerep.PCode == branchcode && salerep.Discontinued == false).SingleOrDefault();
        }

        /// <summary>
        /// Returns the person's non-branch rows matched by SalesrepNameExists, or null when none;
        /// every caller here tests for null before counting.
        /// </summary>
        public IList<SalesRepList> getBranchListAllocatedForEmployeeByFullName(string fullnameofemployee)
        {
            CpContext dbx = this.ClientContext;
            using (CreateNoLockTransaction())
            {
                List<SalesRepList> branchcodelist = dbx.SalesRepLists.Where(SalesRepListsPredicate.IsNotBranch()).Where(SalesRepListsPredicate.SalesrepNameExists(fullnameofemployee)).ToList();
                return (branchcodelist.Any()) ? branchcodelist : null;
            }
        }

        /// <summary>
        /// Treats a Discontinued row whose Name equals the trimmed branch name as the branch and
        /// returns its PCode. Returns an empty string when none matches or the code is blank, and
        /// throws when several rows match.
        /// </summary>
        public String getBranchCodeByBranchName(string branchName)
        {
            String branchcode = ClientContext.SalesRepLists
                .Where(salereplist => salereplist.Discontinued == true && salereplist.Name == branchName.Trim()).Select(salereplist => salereplist.PCode)
                .SingleOrDefault();
            if (!string.IsNullOrWhiteSpace(branchcode))
            {
                return branchcode;
            }
            return string.Empty;
        }

        /// <summary>
        /// True only when exactly one non-branch row exists for the person at branchCode and its
        /// Code is positive; duplicate rows make SingleOrDefault throw.
        /// </summary>
        public bool ValidateUserAllocationForBranchCode(string userFullname, string branchCode)
        {
            SalesRepList salentity =
                ClientContext.SalesRepLists
                .Where(SalesRepListsPredicate.IsNotBranch())
                .Where(SalesRepListsPredicate.SalesrepNameExists(userFullname))
                .Where(SalesRepListsPredicate.PCodeIs(branchCode))
                .SingleOrDefault();
            if (salentity != null && salentity.Code > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the rows whose PCode is in the list and projects them with GetBranch; an empty
        /// match returns null.
        /// </summary>
        public List<Branch> getBranchListByBranchCodeList(List<string> branchcodelist)
        {
            List<Branch> listofBranches = ClientContext.SalesRepLists.Where(SalesRepListsPredicate.PCodeList(branchcodelist)).Select(SalesRepListsSelector.GetBranch()).ToList();
            if ((!listofBranches.Any()) || (listofBranches == null))
            {
                return null;
            }
            return listofBranches;
        }

        /// <summary>
        /// Compares the stored Psw column directly, so the argument must be in the same form as the
        /// stored value to match.
        /// </summary>
        public IList<Data.Usr> SearchUserByPassWordText(string UserPasswordText)
        {
            return ClientContext.Usrs.Where(userobj => userobj.Psw == UserPasswordText).ToList();
        }

        #endregion Users and branches




        #region for web configurations

        /// <summary>
        /// Count webusers matching list of predicates
        /// </summary>
        /// <param name="predicates">List of predicates</param>
        /// <returns>Count of matching webusers </returns>
        public int CountWebUsersByPredicates(params Expression<Func<WebUsers, bool>>[] predicates)
        {

            // Each predicate adds another Where, so all of them must hold; with no predicates
            // every WebUsers row is counted. The count runs in the database.
            IQueryable<WebUsers> queryWebUsers = Context.WebUsers.AsQueryable<WebUsers>();

            foreach (Expression<Func<WebUsers, bool>> predicate in predicates)
            {
                queryWebUsers = queryWebUsers.Where(predicate);
            }

            return queryWebUsers.Count<WebUsers>();
        }

        /// <summary>
        /// SingleOrDefault gives null for an unknown code and throws when several rows share it.
        /// </summary>
        public WebUsers GetWebUser(string code)
        {
            return Context.WebUsers
                .Where(WebUsersPredicate.LoginCodeIs(code))
                .SingleOrDefault();
        }

        #endregion for web configurations


        #region Permissions

        /// <summary>
        /// Top-level screens: no parent page or function, not an alias, and DisableDisplay unset or
        /// false. Any exception yields null, while a query with no matches returns an empty list,
        /// so null signals that the query failed.
        /// </summary>
        public List<ScreenSecurity> GetMainScreenSecurityInformationCollection()
        {

            try
            {
                using (CreateNoLockTransaction())
                {
                    return Context.ScreenSecurity
               .Where(u => u.ParentPage == null)
               .Where(u => u.ParentFunc == 0)
               .Where(u => u.AliasPage == null)
               .Where(u => u.AliasFunc == 0)
               .Where(u => u.DisableDisplay.HasValue ? u.DisableDisplay.Value == false : true)
               .ToList();
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
            return null;
        }

        /// <summary>
        /// Builds the permission tree: the top-level screens, then nested levels found by
        /// UserPermissionHelper searches over one in-memory list. Returns null when there are no
        /// top-level screens.
        /// </summary>
        public List<PermissionCollection> GetMainPermissionList()
        {
            List<PermissionCollection> coll = new List<PermissionCollection>();
            // All screen-security rows are loaded once, without a login-code filter, and every
            // level of the tree is searched in memory from this list.
            IList<ScreenSecurityData> completelist = this.CompletePermissionList();
            using (CreateNoLockTransaction())
            {
                List<ScreenSecurity> mainparentpermission = Context.ScreenSecurity
              .Where(i => i.ParentPage == null)
              .Where(i => i.ParentFunc == 0)
              .Where(i => i.AliasPage == null)
              .Where(i => i.AliasFunc == 0)
              .Where(i => i.DisableDisplay.HasValue ? i.DisableDisplay.Value == false : true)
              .OrderBy(o => o.secNumber)
              .ThenBy(o => o.OrderingID)
              .ThenBy(o => o.Description).ToList();

                // The top level is chosen from the in-memory list by the same rules as the
                // database query above and ordered by section number, then description.
                List<ScreenSecurityData> parentscreensecurity = completelist.Where(b => b.ScreenParentFunction == 0).Where(b => b.ScreenParentPage == null).Where(b => b.ScreenDisableDisplay.HasValue ? b.ScreenDisableDisplay.Value == false : true).Where(b => b.ScreenAliasFunc == 0).Where(b => b.ScreenAliasPage == null).OrderBy(o => o.ScreenSectionNumber).ThenBy(o => o.ScreenDescription).ToList();
                bool hasrecords = (parentscreensecurity != null && parentscreensecurity.Count > 0);

                if (hasrecords)
                {
                    coll.AddRange(parentscreensecurity.Select(pr => new PermissionCollection()
                    {
                        PermissionDescription = pr.ScreenDescription,
                        PermissionName = pr.ScreenDescription,
                        FunctionCode = pr.ScreenFunction,
                        ScreenFrom = pr.ScreenFrom,
                        Section = pr.ScreenSectionNumber,
                        CreatedDate = (!(pr.CreatedDate.HasValue) ? null : pr.CreatedDate)
                    }));
                }

                //then fill the level 1
                if (hasrecords)
                {
                    // For each top-level entry, the children are the rows SearchPermissionList
                    // finds for its ScreenFrom and FunctionCode. Each child is searched again the
                    // same way, and each of those grandchildren is searched with
                    // SearchPermissionSubLeafeList, giving at most four levels in total.
                    foreach (PermissionCollection pcollitem in coll)
                    {
                        PermissionCollection colli = pcollitem;
                        string screenPage = colli.ScreenFrom;
                        int screenfunction = colli.FunctionCode;
                        List<ScreenSecurityData> childscreensecuritylist = UserPermissionHelper.SearchPermissionList(completelist, screenPage, screenfunction);
                        bool haschildentitylist = (childscreensecuritylist != null && childscreensecuritylist.Count > 0);
                        if (haschildentitylist)
                        {
                            // PermissionItems is created only when children exist, so top-level
                            // entries without children leave it unset here.
                            pcollitem.PermissionItems = new List<PermissionCollectionItem>();
                            foreach (ScreenSecurityData cbx in childscreensecuritylist)
                            {
                                int cfunc = cbx.ScreenFunction;
                                string cdescription = cbx.ScreenDescription;
                                string csectionnumber = cbx.ScreenSectionNumber;
                                string cresource = cbx.ScreenResource;
                                string cfrom = cbx.ScreenFrom;
                                PermissionCollectionItem pcollsubitem = new PermissionCollectionItem()
                                {
                                    PermissionFunction = cfunc,
                                    PermissionItemName = cdescription,
                                    PermissionScreenFrom = cfrom,
                                    PermissionSectionNumber = csectionnumber,
                                    PermissionResourceName = cresource
                                };
                                //then we try to prepare the third vector
                                //now we prepare the second vector too
                                List<ScreenSecurityData> subparentscreensecuritylist = UserPermissionHelper.SearchPermissionList(completelist, pcollsubitem.PermissionScreenFrom, pcollsubitem.PermissionFunction);
                                bool hassubparentitemlist = (subparentscreensecuritylist != null && subparentscreensecuritylist.Count > 0);
                                if (hassubparentitemlist)
                                {
                                    //prepare the second eintry
                                    foreach (ScreenSecurityData scolli in subparentscreensecuritylist)
                                    {
                                        ScreenSecurityData secolli = scolli;
                                        int sfunc = secolli.ScreenFunction;
                                        string sdescription = secolli.ScreenDescription;
                                        string ssectionnumber = secolli.ScreenSectionNumber;
                                        string ssresource = secolli.ScreenResource;
                                        string screenfrom = secolli.ScreenFrom;
                                        //level two has been processed here
                                        PermissionCollectionItem subcollectionitem = new PermissionCollectionItem()
                                        {
                                            PermissionFunction = sfunc,
                                            PermissionItemName = sdescription,
                                            PermissionScreenFrom = scolli.ScreenFrom,
                                            PermissionSectionNumber = ssectionnumber,
                                            PermissionResourceName = ssresource
                                        };
                                        List<ScreenSecurityData> sleafelist = UserPermissionHelper.SearchPermissionSubLeafeList(completelist, screenfrom, sfunc);
                                        bool hassleafelist = (sleafelist != null && sleafelist.Count > 0);
                                        if (hassleafelist)
                                        {
                                            subcollectionitem.PermissionLeaveSubItems.AddRange(sleafelist.Select(sleafeditem => new PermissionCollectionItem()
                                            {
                                                PermissionFunction = sleafeditem.ScreenFunction,
                                                PermissionItemName = sleafeditem.ScreenDescription,
                                                PermissionScreenFrom = sleafeditem.ScreenFrom,
                                                PermissionSectionNumber = sleafeditem.ScreenSectionNumber,
                                                PermissionResourceName = sleafeditem.ScreenResource
                                            })
                                               );
                                        }

                                        pcollsubitem.PermissionLeaveSubItems.Add(subcollectionitem);
                                    }
                                }
                                // Each child is added even when it has no grandchildren, so every
                                // row SearchPermissionList returned appears in the tree.
                                pcollitem.PermissionItems.Add(pcollsubitem);
                            }
                        }
                    }
                }
            }

            if (coll != null && coll.Count > 0)
            {
                return coll;
            }
            return null;
        }

        /// <summary>
        /// Applies the grandchild-and-leaf step of GetMainPermissionList to each entry of
        /// screenSecurityMainList and adds one item per entry under colmain. Leaves are searched
        /// within screenSecurityMainList itself instead of the complete list, so they must be
        /// present in the list passed in.
        /// </summary>
        private void SubLeafeLevelTravels(List<ScreenSecurityData> screenSecurityMainList,PermissionCollectionItem colmain,PermissionCollection pr)
        {
            foreach (ScreenSecurityData scolli in screenSecurityMainList) //look at the secondly third child one 
            {
                ScreenSecurityData secolli = scolli;
                int sfunc = secolli.ScreenFunction;
                string sdescription = secolli.ScreenDescription;
                string ssectionnumber = secolli.ScreenSectionNumber;
                string ssresource = secolli.ScreenResource;
                string screenfrom = secolli.ScreenFrom;
                //level two has been processed here
                PermissionCollectionItem subcollectionitem = new PermissionCollectionItem()
                {
                    PermissionFunction = sfunc,
                    PermissionItemName = sdescription,
                    PermissionScreenFrom = scolli.ScreenFrom,
                    PermissionSectionNumber = ssectionnumber,
                    PermissionResourceName = ssresource
                };
                //now look for the third child one here
                List<ScreenSecurityData> sleafelist = UserPermissionHelper.SearchPermissionSubLeafeList(screenSecurityMainList, screenfrom, sfunc);
                bool hassleafelist = (sleafelist != null && sleafelist.Count > 0);
                if (hassleafelist)
                {
                    subcollectionitem.PermissionLeaveSubItems.AddRange(sleafelist.Select(sleafeditem => new PermissionCollectionItem()
                    {
                        PermissionFunction = sleafeditem.ScreenFunction,
                        PermissionItemName = sleafeditem.ScreenDescription,
                        PermissionScreenFrom = sleafeditem.ScreenFrom,
                        PermissionSectionNumber = sleafeditem.ScreenSectionNumber,
                        PermissionResourceName = sleafeditem.ScreenResource
                    })
                       );
                }
                colmain.PermissionLeaveSubItems.Add(subcollectionitem);
            }
        }

        /// <summary>
        /// Loads screen-security rows and converts them with
        /// UserPermissionHelper.ParseScreenSecurityList. With a login code, the rows for that code
        /// and the rows with a null LoginCode are returned; with a blank code, every row is
        /// returned.
        /// </summary>
        public IList<ScreenSecurityData> CompletePermissionList(string logincode = "")
        {
            using (CreateNoLockTransaction())
            {
                IQueryable<ScreenSecurity> set = Context.ScreenSecurity;
                if (!string.IsNullOrWhiteSpace(logincode))
                {
                    //pull from db
                    set = set.Where(m => m.LoginCode == logincode || m.LoginCode == null);
                }
                IList<ScreenSecurityData> fullScreenSecurityData = UserPermissionHelper.ParseScreenSecurityList(set.ToList());
                return fullScreenSecurityData;
            }
        }

        #endregion Permissions

        #region forgetpassword

        /// <summary>
        /// Returns an empty string for every input.
        /// </summary>
        public string PasswordResetRequestToken(Data.Usr userdetails, string logincode)
        {
            return string.Empty;
        }

        /// <summary>
        /// Inserts the request/response log entry inside CreateNoLockForLongWriteTransaction and
        /// returns the same object in every case. Failures inside or around the scope are
        /// swallowed, so the return value does not tell the caller whether the row was written.
        /// </summary>
        public WebApiRequestResponseLog AddWebApiLogEntry(WebApiRequestResponseLog logentry)
        {
            try
            {
                using (TransactionScope txscope = CreateNoLockForLongWriteTransaction())
                {
                    try
                    {
                        Context.WebApiLogEntry.InsertOnSubmit(logentry);
                        Context.SubmitChanges();
                        txscope.Complete();
                    }
                    catch
                    {
                        txscope.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                string errormessage = ex.Message;
            }
            return logentry;
        }

        #endregion forgetpassword

        #region for security_AppSettings



        public WebUsers GetCompanyByWebGuid(string wguidcode)
        {
            // Guid.Parse throws FormatException for text that is not a GUID, before any query
            // runs.
            Guid guidobj = Guid.Parse(wguidcode);
            return Context.WebUsers.Where(u => u.WebUserGuid == guidobj).Single(); // incase wrong usser name or company code is exist then it will throw an exception
        }

        /// <summary>
        /// Checks a super user against the ByPasses table: the supplied password is encrypted with
        /// StringHelper.Encrypt and its fixed second argument, then compared with the stored value,
        /// so the stored value must have been produced the same way. Returns null for an unknown
        /// name or a mismatch; on success the result carries the stored encrypted password, not the
        /// input.
        /// </summary>
        public ApplicationSuperUser GetSuperUserDetails(string username, string password)
        {
            ByPass bypassentry = Context.ByPasses.Where(ByPassPredicate.IsUserNameMatch(username)).SingleOrDefault();
            if (bypassentry != null)
            {
                string passwordencrypted = bypassentry.Password;
                if (StringHelper.Encrypt(password, "Password").Equals(passwordencrypted))
                {
                    return new ApplicationSuperUser()
                    {
                        Code = bypassentry.Id,
                        UserName = bypassentry.Username,
                        Password = bypassentry.Password,
                        IsUserActive = bypassentry.IsActive,
                        UserType = bypassentry.UserType,
                        UserID = bypassentry.UserID
                    };
                }
            }
            return null;
        }


        /// <summary>
        /// Looks up by ByPassPredicate.IsUseridExists without any password check and returns the
        /// same fields as GetSuperUserDetails, or null.
        /// </summary>
        public ApplicationSuperUser GetSuperUserDetailsBysuperuserid(string superuserid)
        {
            ByPass bypassentry = Context.ByPasses.Where(ByPassPredicate.IsUseridExists(superuserid)).SingleOrDefault();
            if (bypassentry != null)
            {
                return new ApplicationSuperUser()
                {
                    Code = bypassentry.Id,
                    UserName = bypassentry.Username,
                    Password = bypassentry.Password,
                    IsUserActive = bypassentry.IsActive,
                    UserType = bypassentry.UserType,
                    UserID = bypassentry.UserID
                };
            }
            return null;
        }

        /// <summary>
        /// Compares the password column directly with the argument.
        /// </summary>
        public WebUsers GetCompany(string code, string password)
        {
            return Context.WebUsers
                .Where(u => u.LoginCode == code && u.Password == password)
                .SingleOrDefault();
        }

        public WebUsers GetCompany(int id)
        {
            return Context.WebUsers
                .Where(d => d.Id == id)
                .SingleOrDefault();
        }

        /// <summary>
        /// Returns the LC column of the matching company. With no match, SingleOrDefault over a
        /// number gives 0, which cannot be told apart from a company whose LC is 0.
        /// </summary>
        public int GetNoOfLicensesUsed(string code)
        {
            return Context.WebUsers
                .Where(d => d.LoginCode == code)
                .Select(d => d.LC)
                .SingleOrDefault();
        }

        /// <summary>
        /// Returns RepAdd for the company, or null when the code matches nothing; the code first
        /// goes to ThrowIfNullOrEmpty.
        /// </summary>
        public string GetReportUrl(string code)
        {
            code.ThrowIfNullOrEmpty<ArgumentException>("code is null or empty");
            return Context.WebUsers
                .Where(WebUsersPredicate.LoginCodeIs(code))
                .Select(d => d.RepAdd)
                .SingleOrDefault();
        }

        #endregion

        public Usr GetUser(int id)
        {
            return ClientContext.Usrs
                .Where(u => u.Id == id)
                .SingleOrDefault();
        }



        /// <summary>
        /// Returns null both when UsernameIs matches nothing and when the matching row's Id is not
        /// positive.
        /// </summary>
        public Data.Usr GetUserByUserId(string username)
        {
            Data.Usr userentry = ClientContext.Usrs.Where(UsrPredicate.UsernameIs(username)).SingleOrDefault();
            bool userexists = userentry != null && userentry.Id > 0;
            return !userexists ? null : userentry;
        }


        /// <summary>
        /// Emails a password-reset link to useremailnominated for the user with the given record
        /// Id. A token from UserAccountManager.IOSAppUserPasswordRequest is formatted into the
        /// reset-link setting and wrapped in an HTML body with two inline images referenced by
        /// content id, and the mail is then sent. Returns UserNotFound,
        /// UserRequestTokenGenerationFailed for a blank token or any error while building,
        /// MailError when sending fails, or OperationSuccessfull. The address is used as given, not
        /// read from stored rows.
        /// </summary>
        public Tool.GlobalEnumeration.IOSUserPasswordOperation RequestUserPasswordResetEmailbyUserrecordnumber(int usernumber, string useremailnominated)
        {
            // The client connection name is passed to the token request together with the user
            // details.
            string dbname = DbFactory.Instance.ClientConnectionName.ToString();
            Data.Usr usrentry = this.GetUser(usernumber);
            if (usrentry != null)
            {
                string tokenvalue = string.Empty;
                string firstName = usrentry.FNa.Trim();
                string surname = usrentry.Sur.Trim();
                string emailadrs = useremailnominated;
                string username = usrentry.UId;
                // Only the names, the nominated email and the user id go to the token request; no
                // password data is included.
                UserDetails userDetails = new UserDetails()
                {
                    FirstName = firstName,
                    SurName = surname,
                    Email = emailadrs,
                    UserName = username
                };
                Email emailitem = new Email(GlobalAppSettings.SmtpEmailServerAddress, GlobalAppSettings.IOSApplicationNoResponseEmail, GlobalAppSettings.IOSApplicationsupportEmailCaptionName);

                emailitem.Subject = GlobalAppSettings.IOSApplicationresetpasswordSubjectLine;
                emailitem.IsBodyHtml = true;
                emailitem.Priority = System.Net.Mail.MailPriority.High;
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("Hi {0}, ", string.Format("{0} {1}", firstName, surname));
                sb.AppendLine("</br>");
                sb.AppendLine("</br>");
                sb.AppendLine("You've requested to reset your system password.");
                sb.AppendLine("</br>");
                sb.AppendLine("</p>");
                sb.AppendLine("<p>please click on the link below</p>");

                // Each image gets a fresh GUID as its ContentId, and the body refers to it as cid
                // plus that id, which MIME resolves to the LinkedResource added to the HTML
                // alternate view.
                LinkedResource res = new LinkedResource( HostingEnvironment.MapPath("~/images/img-resetpassword.png"), "image/png");
                res.ContentId = Guid.NewGuid().ToString();

                LinkedResource resForCompanylogo = new LinkedResource(HostingEnvironment.MapPath("~/images/HeaderValsaVexlogo.jpg"), "image/png");
                resForCompanylogo.ContentId = Guid.NewGuid().ToString();

                try
                {
                    Tool.UserAccountManagement.UserAccountManager acctmanager = new Tool.UserAccountManagement.UserAccountManager();
                    tokenvalue = acctmanager.IOSAppUserPasswordRequest(userDetails, dbname);
                    if (string.IsNullOrWhiteSpace(tokenvalue))
                    {
                        // it found nothing
                        return Tool.GlobalEnumeration.IOSUserPasswordOperation.UserRequestTokenGenerationFailed;
                    }

                    // The setting is a format string whose {0} receives the token.
                    string resetpasswordlink = string.Format(Tool.GlobalAppSettings.GlobalAppSettings.IOSApplicationhelpPasswordResetLink, tokenvalue);

                    String htmlBody = string.Format("<a href=\"{0}\"> <img src=\"cid:{1}\" /></a>", resetpasswordlink, res.ContentId);
                
                    sb.AppendFormat(htmlBody);


                    String htmlFooter = string.Format("<p>Thanks,</p><img src=\"cid:{0}\" /> <p>The ValsaVex Team</p>", resForCompanylogo.ContentId);
                    
                    sb.Append(htmlFooter);
                    // The HTML view is created from the complete body after the footer is
                    // appended, and both images are attached to this view only.
                    AlternateView alternateView = AlternateView.CreateAlternateViewFromString(sb.ToString(), null, MediaTypeNames.Text.Html);
                    alternateView.LinkedResources.Add(resForCompanylogo);
                    alternateView.LinkedResources.Add(res);
                    emailitem.AlternateViews.Add(alternateView);

                }
                catch (Exception)
                {
                    return Tool.GlobalEnumeration.IOSUserPasswordOperation.UserRequestTokenGenerationFailed;
                }
                // Body repeats the same HTML text alongside the alternate view.
                emailitem.Body = sb.ToString();

                try
                {
                    emailitem.Send(emailadrs, null);
                    return Tool.GlobalEnumeration.IOSUserPasswordOperation.OperationSuccessfull;
                }
                catch (Exception)
                {
                    return Tool.GlobalEnumeration.IOSUserPasswordOperation.MailError;
                }
            }
            return Tool.GlobalEnumeration.IOSUserPasswordOperation.UserNotFound;


        }

     


        /// <summary>
        /// Loads every user inside CreateNoLockTransaction; an empty table returns null.
        /// </summary>
        public IList<Data.Usr> GetAllUserList()
        {
            CpContext dbx = this.ClientContext;
            using (CreateNoLockTransaction())
            {
                List<Data.Usr> userlist = dbx.Usrs.ToList();
                return (userlist.Any()) ? userlist : null;
            }
        }

        /// <summary>
        /// With a cutoff, returns the users whose ModifiedDateUTC, read as UTC, is at or after it.
        /// The column's components are rebuilt into a DateTimeOffset with zero offset, and
        /// DateTimeOffset compares instants: a cutoff of 10:00+02:00 equals 08:00 UTC, so a row
        /// stamped 08:00 is included and one stamped 07:59 is not. Without a cutoff all users are
        /// returned; no rows gives null.
        /// </summary>
        public IList<Data.Usr> GetAllUserListLastmodifiedUTC(DateTimeOffset? lastmodifieddateutc)
        {
            CpContext dbx = this.ClientContext;
            List<Data.Usr> usrlist = new List<Usr>();
            if (lastmodifieddateutc.HasValue)
            {
                usrlist = dbx.Usrs.Where(i => new DateTimeOffset(i.ModifiedDateUTC.Year, i.ModifiedDateUTC.Month, i.ModifiedDateUTC.Day, i.ModifiedDateUTC.Hour, i.ModifiedDateUTC.Minute, i.ModifiedDateUTC.Second, i.ModifiedDateUTC.Millisecond, TimeSpan.Zero) >= lastmodifieddateutc).ToList();
            }
            else
            {
             
                usrlist = dbx.Usrs.ToList();
            }
            if ((usrlist == null) || (!usrlist.Any()))
            {
                return null;
            }
            return usrlist;
        }

        /// <summary>
        /// Both the Id and the stored password must match; Psw is compared in its stored form.
        /// </summary>
        public Usr GetUser(int id, string password)
        {
            return ClientContext.Usrs
                .Where(u => u.Id == id && u.Psw == password)
                .SingleOrDefault();
        }

        /// <summary>
        /// Lower-cases both the argument and the column, so the match ignores case; two users whose
        /// ids differ only in case make SingleOrDefault throw.
        /// </summary>
        public Usr GetUser(string username)
        {
            username = username.ToLower();
            return ClientContext.Usrs
                .Where(u => u.UId.ToLower() == username)
                .SingleOrDefault();
        }

        /// <summary>
        /// Take(1) before SingleOrDefault returns the first active row for the name without
        /// throwing on duplicates.
        /// </summary>
        public SalesRepList getSalesRepSingle(string fullname)
        {
            return ClientContext.SalesRepLists.Where(salerep => salerep.Name == fullname && salerep.Discontinued == false).Take(1).SingleOrDefault();
        }

        /// <summary>
        /// Finds an administrator through the email on an active SalesRepLists row: the row's Name
        /// is split on spaces and its first two words are matched against FNa and Sur of a user
        /// whose UTy is administrator in any case. "First Last" matches FNa "First" and Sur "Last",
        /// a one-word name returns null, and "First Middle Last" looks for Sur "Middle". Returns a
        /// copy holding only identity, type and password fields.
        /// </summary>
        public Data.Usr GetAdministratorInformation(string email)
        {
            email = email.ToLower();
            string name = string.Empty;
            string[] namearraylist = null;
            CpContext dbx = this.ClientContext;
            SalesRepList bjItem =
                dbx.SalesRepLists
                .Where(i => (i.Email.ToLower() == email) && (i.Discontinued == false))
                .Take(1)
                .SingleOrDefault();
            if (bjItem != null)
            {
                name = bjItem.Name.ToString();
                namearraylist = name.Split(' ');

            }
            else
            {
                return null;
            }
            if ((namearraylist == null) || (namearraylist.Length <= 1))
            {
                return null;
            }
            Usr usr = dbx.Usrs
                .Where(k => k.UTy.ToLower() == "administrator"
                    && k.FNa == namearraylist[0].Trim() && k.Sur == namearraylist[1].Trim())
                .SingleOrDefault();
            if (usr != null)
            {
                // A new Usr is returned instead of the tracked row, so changes the caller makes to
                // it are not written by this context's SubmitChanges.
                Data.Usr usrentry = new Data.Usr()
                {
                    Id = usr.Id,
                    FNa = usr.FNa,
                    Sur = usr.Sur,
                    UId = usr.UId,
                    UTy = usr.UTy,
                    Psw = usr.Psw
                };
                return usrentry;
            }
            return null;
        }

        /// <summary>
        /// Exact comparison on UId and the stored Psw; the user found is given this manager's
        /// ClientContext.
        /// </summary>
        public Usr GetUser(string username, string password)
        {
            Usr usr = ClientContext.Usrs
                .Where(u => u.UId == username && u.Psw == password)
                .SingleOrDefault();
            if (usr != null)
            {
                usr.ClientContext = ClientContext;
            }
            return usr;
        }


        /// <summary>
        /// Expects one Setup row; SingleOrDefault throws when there are several.
        /// </summary>
        public Setup GetCompleteSetupInfo()
        {
            return ClientContext.Setups.Select(sco => sco).SingleOrDefault();
        }

        /// <summary>
        /// Predicates are combined with AND, and each returned user is given ClientContext, as
        /// GetUser(username, password) does.
        /// </summary>
        public IList<Usr> GetUsrsByPredicates(params Expression<Func<Usr, bool>>[] predicates)
        {
            IQueryable<Usr> queryUsr = ClientContext.Usrs.AsQueryable<Usr>();

            foreach (Expression<Func<Usr, bool>> predicate in predicates)
            {
                queryUsr = queryUsr.Where(predicate);
            }
            List<Usr> listUsr = queryUsr.ToList<Usr>();
            for (int index = 0; index < listUsr.Count; index++)
            {
                listUsr[index].ClientContext = ClientContext;
            }
            return listUsr;
        }

        public UserGrp GetUserGroup(string name)
        {
            return ClientContext.UserGrps
                .Where(g => g.GroupDescription == name)
                .SingleOrDefault();
        }

        /// <summary>
        /// Names of the SalesRepLists rows that SalesRepOfBranchCode selects, sorted
        /// alphabetically.
        /// </summary>
        public List<string> GetUserNamesByBranchCode(string code)
        {

            return ClientContext.SalesRepLists.Where(SalesRepListsPredicate.SalesRepOfBranchCode(code)).OrderBy(d => d.Name).Select(d => d.Name).ToList();
        }

        public List<AllowedNetworkAddresses> GetAllAllowedNetworkAddresses()
        {
            return ClientContext.AllowedNetworkAddresses
                .Select(u => u)
                .ToList();
        }

        #region ILogFileRepository Members

        /// <summary>
        /// Throws ArgumentNullException for null data. A failure during the insert is caught, and
        /// the method returns data either way.
        /// </summary>
        public LogFile Insert(LogFile data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }


            try
            {
                CpContext dbx = ClientContext;
                dbx.LogFiles.InsertOnSubmit(data);
                dbx.SubmitChanges();
            }
            catch (Exception ae)
            {
                new FormatException(" Insert data =>" + ae.Message);
            }

            return data;
        }

        /// <summary>
        /// Inserts all entries with one SubmitChanges; a null or empty list writes nothing, and
        /// failures are caught so the caller is not told of them.
        /// </summary>
        public void AddListOfLogs(List<LogFile> listoflogentrys)
        {

            try
            {
                if (listoflogentrys != null && listoflogentrys.Count > 0)
                {
                    try
                    {
                        CpContext dbx = ClientContext;
                        dbx.LogFiles.InsertAllOnSubmit(listoflogentrys);
                        dbx.SubmitChanges();
                    }
                    catch (Exception ae)
                    {
                        new FormatException("dbx.LogFiles.InsertAllOnSubmit(listoflogentrys);=>" + ae.Message);
                    }
                }
            }
            catch (Exception argsex)
            {
                new FormatException("outer dbx.LogFiles.InsertAllOnSubmit(listoflogentrys);=>" + argsex.Message);
            }
        }


        #endregion

        #region IUserRepository Members

        /// <summary>
        /// Marks a user as logged in by setting LogTime to the local time, which makes the user
        /// appear in GetAllOnlineUsers. Returns false when no user has this UId.
        /// </summary>
        public bool Login(string username)
        {
            CpContext dbx = ClientContext;
            Usr user = dbx.Usrs
                .Where(u => u.UId == username)
                .SingleOrDefault();
            if (user == null)
            {
                return false;
            }
            user.LogTime = DateTime.Now;
            dbx.SubmitChanges();

            return true;
        }

        /// <summary>
        /// Clearing LogTime removes the user from GetAllOnlineUsers.
        /// </summary>
        public bool Logout(string username)
        {
            CpContext dbx = ClientContext;
            Usr user = dbx.Usrs
                .Where(u => u.UId == username)
                .SingleOrDefault();
            if (user == null)
            {
                return false;
            }
            user.LogTime = null;
            dbx.SubmitChanges();

            return true;
        }

        /// <summary>
        /// Case-insensitive match on UId; UpdateUserPasswordDetails finds its user through this
        /// method.
        /// </summary>
        public Usr GetUserByUserName(string userName)
        {
            return ClientContext.Usrs
                .Where(usrobj => usrobj.UId.ToLower() == userName.ToLower())
                .SingleOrDefault();
        }

        public bool Logout(int userid)
        {
            CpContext dbx = this.ClientContext;
            Usr user = dbx.Usrs
                .Where(u => u.Id == userid)
                .SingleOrDefault();
            if (user == null)
            {
                return false;
            }
            user.LogTime = null;
            dbx.SubmitChanges();

            return true;
        }

        public void Logout(Usr data)
        {
            ClientContext = null;
            CpContext dbx = ClientContext;
            // Attach registers the detached data object with the context, so the LogTime change
            // made after it is tracked and written by SubmitChanges.
            dbx.Usrs.Attach(data);
            data.LogTime = null;
            dbx.SubmitChanges();
        }

        #endregion

        #region IUserAccessRepository Members

        /// <summary>
        /// Get all access of a given user group
        /// </summary>
        /// <param name="groupName">User group</param>
        /// <returns>List of group access</returns>
        public List<Data.UserAccess> GetAllUserAccess(string groupName)
        {
            // Rows are selected by the GroupNameIs expression on Data.UserAccess; an unknown group
            // gives an empty list, not null.
            return ClientContext.UserAccess
                .Where(Data.UserAccess.GroupNameIs(groupName))
                .ToList();
        }

        /// <summary>
        /// Narrows GetAllUserAccess to one access page by chaining a second Where.
        /// </summary>
        public List<Data.UserAccess> GetAllUserAccess(string groupName, string accessPage)
        {
            return ClientContext.UserAccess
                .Where(Data.UserAccess.GroupNameIs(groupName))
                .Where(Data.UserAccess.AccessPageIs(accessPage))
                .ToList();
        }

        /// <summary>
        /// Get the specified user access
        /// </summary>
        /// <param name="groupName">Group name</param>
        /// <param name="accessPage">Access code</param>
        /// <param name="accessFunc">Access function</param>
        /// <returns>List of user access</returns>
        public List<Data.UserAccess> GetUserAccess(
            string groupName, string accessPage, int accessFunc)
        {
            // All three values must match; an empty list means no row grants that page and
            // function to the group.
            return ClientContext.UserAccess
                .Where(u => u.GroupName == groupName &&
                    u.AccessPage == accessPage && 
                    u.AccessFunc == accessFunc)
                .ToList();
        }

        #endregion

        #region IUsrCookiesRepository Members

        /// <summary>
        /// Count usrcookies matching list of predicates
        /// </summary>
        /// <param name="predicates">List of predicates</param>
        /// <returns>Count of matching usrcookies</returns>
        public int CountUsrCookiesByPredicates(
            params Expression<Func<UsrCookies, bool>>[] predicates)
        {

            // Same AND combination as CountWebUsersByPredicates, applied to UsrCookies.
            IQueryable<UsrCookies> queryUsrCookies = Context.UsrCookies.AsQueryable<UsrCookies>();

            foreach (Expression<Func<UsrCookies, bool>> predicate in predicates)
            {
                queryUsrCookies = queryUsrCookies.Where(predicate);
            }

            return queryUsrCookies.Count<UsrCookies>();
        }

        /// <summary>
        /// Returns the PsCode of the most recent cookie by PsLogTime from this IP address; First
        /// throws InvalidOperationException when there is none, which becomes an empty string.
        /// </summary>
        public string GetCompanyCodeByIp(string ip)
        {
            CpContext dbx = this.Context;
            try
            {
                string bpname = dbx.UsrCookies.Where(u => u.IpAddress == ip).OrderByDescending(u => u.PsLogTime).Select(u => u.PsCode).First();
                return bpname;
            }
            catch (InvalidOperationException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Read UsrCookies by its guid value
        /// </summary>
        /// <param name="usrCookieGuid">UsrCookieGuid value</param>
        /// <returns>UsrCookies read (with ClientContext set)</returns>
        public UsrCookies GetUsrCookie(string usrCookieGuid)
        {
            // Guid.Parse throws FormatException for text that is not a GUID; the cookie found gets
            // Context as its ClientContext.
            Guid guid = Guid.Parse(usrCookieGuid);
            UsrCookies usrCookies = Context.UsrCookies
                .Where(uc => uc.UsrCookieGuid == guid)
                .SingleOrDefault();
            if (usrCookies != null)
            {
                usrCookies.ClientContext = Context;
            }
            return usrCookies;
        }
        /// <summary>
        /// Counts the cookies with this login code and license group and stores the count in the
        /// company's AdditionalLicenseUsed. When no cookie matches, the stored count is left
        /// unchanged instead of being set to zero; nothing is returned.
        /// </summary>
        public void GetListOfCookiesByLoginCodeAndLicenseGroupType(string logincode, string licensegrouptype)
        {
            List<UsrCookies> listofusrcookies = Context.UsrCookies.Where(usercookies => usercookies.PsCode == logincode && usercookies.LicenseGroupName == licensegrouptype).ToList();
            if (listofusrcookies.Count() > 0)
            {
                WebUsers webentry = Context.WebUsers.Where(WebUsersPredicate.LoginCodeIs(logincode)).SingleOrDefault();
                if (webentry != null)
                {
                    //update in webserver as well
                    webentry.AdditionalLicenseUsed = listofusrcookies.Count();
                    this.Context.SubmitChanges();

                }
            }

        }

        /// <summary>
        /// Get all usrCookies instances as defined by the list of predicates
        /// from the database
        /// </summary>
        /// <param name="predicates">List of predicates</param>
        /// <returns>List of usrCookies objects instances</returns>
        public IList<UsrCookies> GetUsrCookiesByPredicates(
            params Expression<Func<UsrCookies, bool>>[] predicates
            )
        {

            // Predicates combine with AND, and the query runs once at ToList.
            IQueryable<UsrCookies> queryUsrCookies = Context.UsrCookies.AsQueryable<UsrCookies>();

            foreach (Expression<Func<UsrCookies, bool>> predicate in predicates)
            {
                queryUsrCookies = queryUsrCookies.Where(predicate);
            }
            return queryUsrCookies.ToList();

        }

        /// <summary>
        /// Delete all user cookies attributed to a given company and user
        /// </summary>
        /// <param name="companyCode">Company code</param>
        /// <param name="username">User name</param>
        /// <returns>Number of user cookies deleted</returns>
        public int DeleteCookies(string companyCode, string username)
        {
            // Both the company code and the user must match. Each row is queued and one
            // SubmitChanges removes them all; the method returns how many were deleted, or 0
            // without writing when none match.
            CpContext dbx = Context;
            List<UsrCookies> usrCookies = dbx.UsrCookies
                .Where(uc => uc.PsCode == companyCode &&
                    uc.PsUser == username).ToList();

            if (usrCookies.Count == 0)
            {
                return 0;
            }

            foreach (UsrCookies usrCookie in usrCookies)
            {
                dbx.UsrCookies.DeleteOnSubmit(usrCookie);
            }
            dbx.SubmitChanges();

            return usrCookies.Count;
        }

        /// <summary>
        /// Writes immediately; unlike Insert(LogFile), errors from SubmitChanges reach the caller.
        /// </summary>
        public UsrCookies Insert(UsrCookies data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            CpContext dbx = Context;
            dbx.UsrCookies.InsertOnSubmit(data);
            dbx.SubmitChanges();

            return data;
        }
        /// <summary>
        /// Finds other users whose stored Psw equals passCodePin, excluding userid itself, so a
        /// non-empty result means the value is already held by someone else. The value must be in
        /// stored form to match.
        /// </summary>
        public IList<Data.Usr> SeeekForDuplicatePassWordWithUserId(string userid, string passCodePin)
        {
            ClientContext = null;
            return ClientContext.Usrs.Where(u => u.UId != userid && u.Psw.Equals(passCodePin)).ToList();
        }

        #endregion

        #region IUserGroupRepository Members

        /// <summary>
        /// Filters with the UserGrp.IsRestrictedUserGroup expression for the given flag.
        /// </summary>
        public List<UserGrp> GetUserGroupsByLicenceType(bool isRestricted = false)
        {
            return ClientContext.UserGrps.Where(UserGrp.IsRestrictedUserGroup(isRestricted)).ToList();
        }

        public IList<UserGrp> GetUserGroupList()
        {
            return ClientContext.UserGrps.ToList();
        }

        /// <summary>
        /// True when UserGrpPredicate.IsGroupNameExists matches at least one group.
        /// </summary>
        public bool ValidateUserGroupName(string usergroupname)
        {
            return (ClientContext.UserGrps.Where(UserGrpPredicate.IsGroupNameExists(usergroupname)).Count() > 0) ? true : false;
        }

        /// <summary>
        /// Maps the entity into a Data.UserGrp, inserts it together with its AddUserGroup log entry
        /// in one TransactionScope, and returns an entity copy carrying the new Code. CreatedDate
        /// and LastUpdated are stored as the current time, but the copy returns the caller's own
        /// CreatedDate and LastUpdated. Any failure rolls back and returns null.
        /// </summary>
        public ValsaVex.Security.Entity.UserGrp AddUserGroup(ValsaVex.Security.Entity.UserGrp usergroupdata)
        {
            CpContext dbx = this.ClientContext;
            using (System.Transactions.TransactionScope txscope = new TransactionScope())
            {
                try
                {
                    // Code is set to 0 for the insert; the value read back after SubmitChanges is
                    // what the returned copy reports.
                    ValsaVex.Security.Data.UserGrp userGroup = new Data.UserGrp()
                    {
                        Code = 0,
                        Backup = usergroupdata.Backup,
                        GroupDescription = usergroupdata.Description,
                        Inquiry = usergroupdata.Inquiry,
                        IsGroupVisible = usergroupdata.IsGroupVisible,
                        Maintenance = usergroupdata.Maintenance,
                        Orders = usergroupdata.Orders,
                        Reconcile = usergroupdata.Reconcile,
                        Reports = usergroupdata.Reports,
                        Returns = usergroupdata.Returns,
                        Sales = usergroupdata.Sales,
                        SalesDateChange = usergroupdata.SalesDateChange,
                        SalesNoStock = usergroupdata.SalesNoStock,
                        SalesSearch = usergroupdata.SalesSearch,
                        Stock = usergroupdata.Stock,
                        StockDelete = usergroupdata.StockDelete,
                        StockEdit = usergroupdata.StockEdit,
                        StockPrice = usergroupdata.StockPrice,
                        CreatedDate = DateTime.Now,
                        LastUpdated = DateTime.Now
                    };
                    dbx.UserGrps.InsertOnSubmit(userGroup);
                    dbx.SubmitChanges();
                    //log it here
                    LogFile loguser = LogActivityExtension.LogEntryAction(LogAction.AddUserGroup, !string.IsNullOrWhiteSpace(this.screenname) ? this.screenname : "", LogActivityExtension.UserGroupLogDetails(userGroup), Tool.GlobalEnumeration.GlobalEnumerationSettings.GlobalReasonType.Add, !string.IsNullOrWhiteSpace(this.username) ? this.username : "", !string.IsNullOrWhiteSpace(this.branchcode) ? this.branchcode : "", !string.IsNullOrWhiteSpace(this.superuserid) ? this.superuserid : string.Empty);
                    if (loguser != null)
                    {
                        dbx.LogFiles.InsertOnSubmit(loguser);
                        dbx.SubmitChanges();
                    }
                    // Complete is called before the copy is built; the commit happens when the
                    // using block disposes the scope.
                    txscope.Complete();
                    ValsaVex.Security.Entity.UserGrp entitycopy = new Entity.UserGrp()
                    {
                        Code = userGroup.Code,
                        Backup = userGroup.Backup,
                        Description = userGroup.GroupDescription,
                        Inquiry = userGroup.Inquiry,
                        IsGroupVisible = userGroup.IsGroupVisible,
                        Maintenance = userGroup.Maintenance,
                        Orders = userGroup.Orders,
                        Reconcile = userGroup.Reconcile,
                        Reports = userGroup.Reports,
                        Returns = userGroup.Returns,
                        Sales = userGroup.Sales,
                        SalesDateChange = userGroup.SalesDateChange,
                        SalesNoStock = userGroup.SalesNoStock,
                        SalesSearch = userGroup.SalesSearch,
                        Stock = userGroup.Stock,
                        StockDelete = userGroup.StockDelete,
                        StockEdit = userGroup.StockEdit,
                        StockPrice = userGroup.StockPrice,
                        CreatedDate = usergroupdata.CreatedDate,
                        LastUpdated = usergroupdata.LastUpdated.HasValue ? usergroupdata.LastUpdated.Value : default(DateTime?)
                    };
                    return entitycopy;
                }
                catch (Exception)
                {
                    if (txscope != null)
                    {
                        txscope.Dispose();
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Projects every group into entity form, or returns null when there are none; CreatedDate
        /// and LastUpdated are not copied.
        /// </summary>
        public List<Entity.UserGrp> UserGroupList()
        {
            List<UserGrp> usergroup = ClientContext.UserGrps.ToList();
            if (usergroup != null && usergroup.Count > 0)
            {
                List<Entity.UserGrp> grouplist = new List<Entity.UserGrp>();
                grouplist.AddRange(usergroup.Select(gitem => new Entity.UserGrp()
                    {
                        Code = gitem.Code,
                        Backup = gitem.Backup,
                        Description = gitem.GroupDescription,
                        Inquiry = gitem.Inquiry,
                        IsGroupVisible = gitem.IsGroupVisible,
                        Maintenance = gitem.Maintenance,
                        Orders = gitem.Orders,
                        Reconcile = gitem.Reconcile,
                        Reports = gitem.Reports,
                        Returns = gitem.Returns,
                        Sales = gitem.Sales,
                        SalesDateChange = gitem.SalesDateChange,
                        SalesNoStock = gitem.SalesNoStock,
                        SalesSearch = gitem.SalesSearch,
                        Stock = gitem.Stock,
                        StockDelete = gitem.StockDelete,
                        StockEdit = gitem.StockEdit,
                        StockPrice = gitem.StockPrice
                    }));
                if (grouplist != null && grouplist.Count > 0)
                {
                    return grouplist;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the group exists and its IsGroupVisible flag is true; an unknown
        /// name gives false, and FirstOrDefault tolerates duplicate descriptions.
        /// </summary>
        public bool IsRestrictedUserGroup(string userGroup)
        {
            bool restricted = false;
            UserGrp restrictedgroup = ClientContext.UserGrps
              .Where(x => x.GroupDescription == userGroup).FirstOrDefault();
            if (restrictedgroup != null && restrictedgroup.IsGroupVisible)
            {
                restricted = true;
            }
            return restricted;
        }

        #endregion

        #region ""
        /// <summary>
        /// Active rows with the given PCode.
        /// </summary>
        public List<SalesRepList> getAllSalesReplist(string branchcode)
        {
            return this.ClientContext.SalesRepLists.Where(o => o.Discontinued == false).Where(o => o.PCode == branchcode).ToList();
        }

        /// <summary>
        /// Inverse of getBranchCodeByBranchName: the Discontinued row with that trimmed code
        /// supplies the branch name, or an empty string when there is none; several such rows
        /// throw.
        /// </summary>
        public String getBranchNameByBranchCode(string branchcode)
        {
            String branchname = ClientContext.SalesRepLists
                .Where(salereplist => salereplist.Discontinued == true && salereplist.PCode == branchcode.Trim()).Select(salereplist => salereplist.Name)
                .SingleOrDefault();
            if (!string.IsNullOrWhiteSpace(branchname))
            {
                return branchname;
            }
            return string.Empty;
        }

        #endregion



        #region token security


        /// <summary>
        /// Inserts a copy of the token through a separately created CpContext for the connection
        /// named "PSUsers", which is disposed when its block ends, instead of through the manager's
        /// Context. Only LoginCode, CompanyUser, AccessToken and CreatedDate are copied. Errors are
        /// swallowed and give null, and the scope then rolls back.
        /// </summary>
        public TokenAccessStore CreateOnlineToken(TokenAccessStore onlineaccesstoken)
        {
            using (TransactionScope txscope = new TransactionScope())
            {
                // The local named Context hides the inherited property inside this block.
                using (CpContext Context = DbFactory.Instance.CreateDataContext<CpContext>("PSUsers"))
                {
                    try
                    {
                        TokenAccessStore webentity = new TokenAccessStore()
                        {
                            LoginCode = onlineaccesstoken.LoginCode,
                            CompanyUser = onlineaccesstoken.CompanyUser,
                            AccessToken = onlineaccesstoken.AccessToken,
                            CreatedDate = onlineaccesstoken.CreatedDate
                        };
                        Context.TokenAccessStore.InsertOnSubmit(webentity);
                        Context.SubmitChanges();
                        txscope.Complete();
                        return webentity;
                    }
                    catch (Exception)
                    {
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Exact token match; returns null when nothing matches or the Id is not positive, and
        /// SingleOrDefault throws on duplicate tokens.
        /// </summary>
        public TokenAccessStore GetOnlineTokenByTokenKey(string tokenkey)
        {
            TokenAccessStore entry = Context.TokenAccessStore.Where(cxonline => cxonline.AccessToken == tokenkey).SingleOrDefault();
            return (entry != null && entry.Id > 0) ? entry : null;
        }


        #endregion


        #region Registration

        /// <summary>
        /// Stages a pending registration: a validation row with a new GUID and IsActivated false,
        /// the first administrator login, the company setup, a company-level sales-rep row marked
        /// Discontinued and the contact person's row, all under the short company name as
        /// LoginCode. One SubmitChanges writes all five rows inside the scope, so either all of
        /// them exist or none do; any error returns false.
        /// </summary>
        public bool CreateExternalRegWithEmailVerificationPending(Publicmodels.PublicModelInformation.RegistrationExternal externalentity)
        {
            using (TransactionScope txscope = new TransactionScope())
            {
                using (CpContext web = Context)
                {
                    try
                    {
                        // CompanyName and ShortCompanyName are trimmed before use, so a null value
                        // throws and the method returns false.
                        Tool.CompanyRegistration.Data.PendingUserValidation verificationItem = new Tool.CompanyRegistration.Data.PendingUserValidation()
                        {
                            CompanyName = externalentity.CompanyName.Trim(),
                            LoginCode = externalentity.ShortCompanyName.Trim(),
                            Password = externalentity.Password,
                            ValidationValue = Guid.NewGuid(),
                            NoLicences = externalentity.NumberOfLocation,
                            IsActivated = false,
                            DateCreated = DateTime.Now,
                            ValidatedIP = "",
                            RegType = externalentity.RegType
                        };
                        UsrMain userData = new UsrMain()
                        {
                            LoginCode = externalentity.ShortCompanyName,
                            FNa = externalentity.FirstName,
                            Sur = externalentity.LastName,
                            UId = "demo",
                            UTy = "Administrator",
                            Psw = externalentity.Password,
                            UseSMS = 0
                        };
                        UserSetup setupData = new UserSetup()
                        {
                            LoginCode = externalentity.ShortCompanyName.Trim(),
                            CoName = externalentity.CompanyName.Trim(),
                            ContactName = externalentity.FirstName + " " + externalentity.LastName,
                            Address = externalentity.Address ?? "",
                            City = string.Empty, // reserved for future expansion
                            PostalCode = "3000",
                            PhoneNumber = externalentity.PhoneNo,
                            FaxNumber = "03",
                            TAXNo = string.Empty,
                            Email = externalentity.ContactEmail,
                            WebAdrs = string.Empty,
                            Country = string.IsNullOrEmpty(externalentity.Country) ? "Australia".ToString() : externalentity.Country,
                            CreatedTimeStamp = DateTime.Now,
                            InitialNolicense = externalentity.NumberOfLocation,
                            SpecialRequest = externalentity.SpecialNotes,
                            PayrollType = externalentity.PayrollType,
                            PlanType = externalentity.PlanTypeSelected
                        };
                        UserSalesReplist repinformation = new UserSalesReplist()
                        {
                            LoginCode = externalentity.ShortCompanyName,
                            Contact = externalentity.FirstName + " " + externalentity.LastName.Trim(),
                            Name = externalentity.CompanyName.Trim(),
                            Address = string.Empty,
                            Suburb = string.Empty,
                            PCode = 100.ToString(),
                            HPhone = "03",
                            Discontinued = true,
                            Email = externalentity.ContactEmail,
                            Fax = "03",
                            DateCreated = DateTime.Now,
                            DateTimeFormat = "dd/mm/yyyy",
                            TimeDifference = 0,
                            SalesTax = 10
                        };
                        UserSalesReplist usersalesList = new UserSalesReplist()
                        {
                            LoginCode = externalentity.ShortCompanyName,
                            Name = externalentity.FirstName + " " + externalentity.LastName,
                            PCode = 100.ToString(),
                            Discontinued = false,
                            Address = string.Empty,
                            Suburb = string.Empty,
                            HPhone = string.Empty,
                            Fax = "03",
                            Email = externalentity.ContactEmail,
                            DateTimeFormat = "dd/mm/yyyy",
                            TimeDifference = 0,
                            SalesTax = 0
                        };
                        web.PendingUserValidation.InsertOnSubmit(verificationItem);
                        web.UsrMain.InsertOnSubmit(userData);
                        web.UserSetup.InsertOnSubmit(setupData);
                        web.UserSalesReplist.InsertOnSubmit(repinformation);
                        web.UserSalesReplist.InsertOnSubmit(usersalesList);
                        web.SubmitChanges();
                        txscope.Complete();
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }

        }

        #endregion

        #region for security appsettings
        /// <summary>
        /// Returns the settings with a non-empty Name whose PublicUse equals isPublicUse. Both
        /// branches apply the same filter, so the default returns the public settings and false
        /// returns the others.
        /// </summary>
        public IList<GloabalApplicationSettings> GetGlobalSettingsForApplication(bool isPublicUse = true)
        {
            IQueryable<GloabalApplicationSettings> queryable = Context.GloabalApplicationSettings.Where(i => i.Name != string.Empty);
            if (isPublicUse)
            {
                queryable = queryable.Where(o => o.PublicUse == (isPublicUse));
            }
            else
            {
                queryable = queryable.Where(o => o.PublicUse == (isPublicUse));
            }

            return queryable.ToList();

        }

        public IList<TimesheetPaymentStructure> GetTimesheetPriceListForApplication()
        {
            return Context.TimesheetPaymentStructure.Select(h => h).ToList().ToList();
        }


        /// <summary>
        /// Matches SystemType exactly; returns null when nothing matches, and several rows with the
        /// same name throw.
        /// </summary>
        public OnlinePaymentProviders GetOnlineTimesheetPaymentProviderByName(string paymentprovidername)
        {
            Data.OnlinePaymentProviders paymentproviderdetailitem = Context.OnlinePaymentProviders.Where(k => k.SystemType == paymentprovidername).SingleOrDefault();
            if (paymentproviderdetailitem != null)
            {
                return paymentproviderdetailitem;
            }
            return null;
        }
        #endregion
    }

}
