/*
 * Sits between callers and SecurityDataManager. It validates arguments, forwards user, group,
 * branch and sales-rep requests to the data layer, and converts the returned user rows into User
 * objects. Group copy, create and delete write an audit entry only after the data layer reports
 * success, so a failed operation leaves no log. Logout also deletes the user's cookie and records
 * why the user was logged out.
 */
using System;
using System.Collections.Generic;
using ValsaVex.Data;
using ValsaVex.Security.Data;
namespace ValsaVex.Security
{
    public class UserManager
    {
       
        /// <summary>
        /// Shared auditor used by CreateUserGroup and Logout. CopyUserGroup and DeleteUserGroup
        /// create their own instance instead.
        /// </summary>
        private Auditor auditor;
        private SecurityDataManager dataManager;


         
        public UserManager()
        {
            this.auditor = new Auditor();
            this.dataManager = new SecurityDataManager();
        }
         
        /// <summary>
        /// Throws for an empty from or to group name. It returns false without auditing when the
        /// data layer copy fails, and otherwise logs the copy as "From x to y" under the acting
        /// user.
        /// </summary>
        public bool CopyUserGroup(string from, string to, User who)
        {
            if (string.IsNullOrEmpty(from)) {
                throw new ArgumentNullException("from");
            }
            if (string.IsNullOrEmpty(to)) {
                throw new ArgumentNullException("to");
            }
            if (!this.dataManager.CopyUserGroup(from, to)) {
                return false;
            }
            var auditor = new Auditor();
            auditor.Log(
                "Copy",
                "System Admin -> Copy User Group",
                string.Format("From {0} to {1}", from, to),
                "Copy User Group",
                who
            );
            return true;
        }

        public int CountTotalLogin()
        {
            return this.dataManager.CountTotalLogin();
        }

        public int CountTotalAditionalLicenseCount(string lcgroupname )
        {
            return this.dataManager.CountTotalAditionalLoginLcCount(lcgroupname);
        }

        /// <summary>
        /// Returns null with no audit entry when the data layer creates nothing. Otherwise it logs
        /// the new name and returns the group converted by ToUserGroup.
        /// </summary>
        public UserGroup CreateUserGroup(string name, User who) {
            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            var g = this.dataManager.CreateUserGroup(name);
            if (g == null) {
                return null;
            }
            this.auditor.Log("Create", "System Admin -> Create User Group", name, "Create User Group", who);
          
            return g.ToUserGroup();
        }

        /// <summary>
        /// Unlike copy and create, this method also requires the acting user and throws when who is
        /// null.
        /// </summary>
        public bool DeleteUserGroup(string name, User who) {
            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            if (who == null) {
                throw new ArgumentNullException("who");
            }
            if (!this.dataManager.DeleteUserGroup(name)) {
                return false;
            }
            var auditor = new Auditor();
            auditor.Log(
                "Delete",
                "System Admin -> Delete User Group",
                name,
                "Delete User Group",
                who
            );

            return true;
        }

        /// <summary>
        /// Always returns a list, empty when the data layer returns null or nothing. Each User gets
        /// its id, username, names and LogTime as LastLogin.
        /// </summary>
        public List<User> GetAllOnlineUsers() {
            var result = new List<User>();
            var users = this.dataManager.GetAllOnlineUsers();
            if (users == null || users.Count == 0) {
                return result;
            }
            foreach (var u in users) {
                result.Add(new User {
                    Id = u.Id,
                    Username = u.UId,
                    Firstname = u.FNa,
                    Lastname = u.Sur,
                    LastLogin = u.LogTime
                });
            }
            return result;
        }

        public List<UserGroup> GetAllUserGroups() {
            var l = dataManager.GetAllUserGroups();
            var result = new List<UserGroup>();
            foreach (var g in l) {
                result.Add(g.ToUserGroup());
            }
            return result;
        }

        /// <summary>
        /// An id of 0 is rejected before any lookup, and an unknown id throws ArgumentException.
        /// The session is ended in the data layer first, then the cookie for the user's UId is
        /// removed, then a fixed audit entry records a logout for reaching the login limit.
        /// </summary>
        public void Logout(int userid, User who) {
            if (userid == 0) {
                throw new ArgumentNullException("userid");
            }
            var u = this.dataManager.GetUser(userid);
            if (u == null) {
                throw new ArgumentException("invalid userid");
            }
            this.dataManager.Logout(u);
            this.auditor.DeleteCookie(u.UId, who);
            string category = "LOGOUT USER";
            string section = "LOGINASPX";
            string detail = "User Logged out due to Login Count";
            string activityDetails = "Login Max Reached";
            this.auditor.Log(category, section, detail, activityDetails, who);
        }


        /// <summary>
        /// Returns an empty list when nothing matches. Only the id, names and username are copied
        /// into each User.
        /// </summary>
        public List<User> SearchUserByPasswordText( string userpassword) {
            IList<Usr> lusr = new List<Usr>();
            var users = new List<User>();
             lusr = this.dataManager.SearchUserByPassWordText(userpassword);
             if (lusr != null && lusr.Count > 0) {
                 foreach (var x in lusr) {
                     users.Add(new User {
                         Id= x.Id,
                         Firstname = x.FNa,
                         Lastname = x.Sur,
                         Username = x.UId,
                     }); 
                 }
             
             }

             return users;
        
        }

        /// <summary>
        /// Returns null when no user matches the id and passcode pair.
        /// </summary>
        public User SearchUserByUserIDandPasswordPin(string userid, string passCodeValue) {
            User user = null;
            var u = this.dataManager.GetUser(userid,passCodeValue);
            if (u != null) { 
                user = new User {
                    Id = u.Id,
                    Username = u.UId,
                    Firstname = u.FNa,
                    Lastname = u.Sur 
                };
            }

            return user;
        }


        /// <summary>
        /// Unlike the other searches, the Id is not copied, so each returned User keeps its default
        /// Id of 0.
        /// </summary>
        public List<User> SearchDuplicatePassWordForUserId(string userid ,string passCodePin ) {
            var users = new List<User>();
            IList<Usr> Lsusr = this.dataManager.SeeekForDuplicatePassWordWithUserId(userid, passCodePin);
            if (Lsusr != null && Lsusr.Count >0) {
                foreach (var u in Lsusr) {
                    users.Add(new User() { 
                        Username= u.UId,
                        Firstname= u.FNa.ToString(),
                        Lastname = u.Sur
                    });
                }

            }
            return users;
        }

        /// <summary>
        /// Overload that narrows the sales-rep lookup by branch code. The one-argument form looks
        /// up by name alone.
        /// </summary>
        public SalesRepList getSalesRepresentativeByFullname(string fullname,string branchcode)
        {
            return this.dataManager.getSalesRepByName(fullname,branchcode);
        }


        public SalesRepList getSalesRepresentativeByFullname(string fullname)
        {
            return this.dataManager.getSalesRepSingle(fullname);
        }


        public string  getBranchCodeByBranchName(string branchname)
        {
            return this.dataManager.getBranchCodeByBranchName(branchname);
        }



        public bool ValidateUserAllocationForBranchCode(string userfullname ,string branchcode) {

            return this.dataManager.ValidateUserAllocationForBranchCode(userfullname, branchcode);
        }


        public string getBranchNameByBranchCode( string branchcode) { 
        return this.dataManager.getBranchNameByBranchCode(branchcode);
        }


        /// <summary>
        /// Passes the branch code through and returns the data layer's list unchanged.
        /// </summary>
        public List<SalesRepList> ListOfSalesRepList(string branchcode) { return this.dataManager.getAllSalesReplist(branchcode); }
    }
}
