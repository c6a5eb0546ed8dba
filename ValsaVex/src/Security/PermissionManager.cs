/*
 * Answers whether a user or group may use a function on a page, caching the allowed function
 * values per company, group and page. A permission is split by ToKeyValuePair into a page key and
 * an int function value. On a cache miss, the group's access rows for that page are read through
 * SecurityDataManager, stored, and the cache is read again. When IsWebApp is true the per-company
 * dictionaries live in HttpContext.Current.Cache, otherwise in the static permissionList. Company
 * codes are lowercased and group names and pages uppercased before use as keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Security.Data;
using ValsaVex.Security;
using System.Web;

namespace ValsaVex.Security
{
    public class PermissionManager : BusinessManager
    {
        /// <summary>
        /// Save permission list in cache when using Web User Interface (WUI)
        /// or
        /// save in static dictionary when using others User Interface
        /// </summary>
        /// <remarks>
        /// Dictionary<userGroupName, 
        ///             Dictionary<pageName, 
        ///                         List<enumerationFunction> 
        ///                       >
        ///           >
        /// </remarks>
        private static Dictionary<string, Dictionary<string, Dictionary<string, 
            List<int>>>> permissionList = new Dictionary<string, Dictionary<string, 
                Dictionary<string, List<int>>>>();

        /// <summary>
        /// Serializes access to permissionList and to the nested dictionaries stored for each
        /// company, wherever they are held.
        /// </summary>
        private static readonly object permissionListLock = new object();
   
        private SecurityDataManager dataManager;
        #region Constructors

        public PermissionManager()
            : base()
        {
            dataManager = new SecurityDataManager();
        }

        public PermissionManager(User user)
            : base(user)
        {
            dataManager = new SecurityDataManager();
        }

        #endregion Constructors
        
        #region Properties

        /// <summary>
        /// Returns the dictionary of groups for a company code, creating and storing an empty one
        /// when none exists, so the cache methods can cast and use it directly. The shown callers
        /// read it only while holding permissionListLock, since the check and the add are separate
        /// steps.
        /// </summary>
        protected object this[string key]
        {
            get
            {
                if (IsWebApp)
                {
                    if (HttpContext.Current.Cache[key] == null)
                    {
                        HttpContext.Current.Cache[key] = new Dictionary<string, Dictionary<string, List<int>>>();
                    }
                    return HttpContext.Current.Cache[key];
                }

                if (!permissionList.ContainsKey(key))
                {
                    permissionList.Add(key, new Dictionary<string, Dictionary<string, List<int>>>());
                }
                return permissionList[key];
            }
            set
            {
                if (IsWebApp)
                {
                    HttpContext.Current.Cache[key] = value;
                    return;
                }
                permissionList[key] = (Dictionary<string, Dictionary<string, List<int>>>)value;
            }
        }

        #endregion Properties

        #region Methodss

        /// <summary>
        /// Example: a permission whose pair is ("orders", 2) checks the cache entry for the
        /// lowercased company, the uppercased group and "ORDERS", and a hit answers at once. On a
        /// miss the group's rows for that page are loaded. If there are none, the answer is false
        /// and nothing is cached, so the next call queries again.
        /// </summary>
        public bool GroupHasPermission(
            string companyCode, string groupName, UserPermission permission)
        {
            companyCode.ThrowIfNullOrEmpty<ArgumentException>("companyName is null or empty");
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");
            string accessPage = permission.ToKeyValuePair().Key;
            int accessValue = permission.ToKeyValuePair().Value;
            
            var dbVal = GetFromCache(companyCode, groupName, accessPage);
            if (dbVal != null)
            {
                return dbVal.Contains(accessValue);
            }

            accessPage = permission.ToKeyValuePair().Key;
            var userAccessData = dataManager.GetAllUserAccess(groupName, accessPage);

            if (userAccessData == null || userAccessData.Count == 0)
            {
                return false;
            }

            // Caching before reading back means the answer comes from the stored list of distinct
            // function values.
            SaveToCache(companyCode, groupName, userAccessData);

            return GetFromCache(companyCode, groupName, accessPage).Contains(accessValue);
        }

        public bool UserHasPermission(UserPermission permission)
        {
            return UserHasPermission(CurrentUser, permission, "");
        }

        /// <summary>
        /// A non-blank accessrole replaces the user's group name both for the database query and
        /// for the cache key, so the answer is about that role. The user, its company, the company
        /// code and the group name must all be set even when a role is given.
        /// </summary>
        public bool UserHasPermission(User user, UserPermission permission, string accessrole = "")
        {
            user.ThrowIfNull<ArgumentNullException>("user is null");

            user.Company.ThrowIfNull<CpInvalidOperationException>("company is not set");
            user.Company.Code.ThrowIfNullOrEmpty<CpInvalidOperationException>("company name is null or empty");
            user.GroupName.ThrowIfNullOrEmpty<CpInvalidOperationException>("group name is null or empty");

            var accessPage = "";
            int accessValue = permission.ToKeyValuePair().Value;

            // Uses the same choice between group and role as the save below, so a value saved on a
            // miss is found here afterwards.
            var dbVal = GetFromCache(user, permission, accessrole);
            if (dbVal != null)
            {
                return dbVal.Contains(accessValue);
            }

            accessPage = permission.ToKeyValuePair().Key;
            List<Data.UserAccess> userAccessData;
            if (!string.IsNullOrWhiteSpace(accessrole))
            {
                 userAccessData = dataManager.GetAllUserAccess(accessrole, accessPage);
            }
            else
            {
                 userAccessData = dataManager.GetAllUserAccess(user.GroupName, accessPage);
            }
            

            if (userAccessData == null || userAccessData.Count == 0)
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(accessrole))
            {
                this.SaveToCache(user.Company.Code, accessrole, userAccessData);
            }
            else
            {
                this.SaveToCache(user, userAccessData);
            }

            return this.GetFromCache(user, permission, accessrole).Contains(accessValue);
        }

        public List<ScreenSecurity> GetTheMainSecurityMainCollection()
        {
            return dataManager.GetMainScreenSecurityInformationCollection();
        }
        public List<PermissionCollection> GetPrmissionList()
        {
            return dataManager.GetMainPermissionList();
        }
        public override void ShareClientContext(CpContext clientContext)
        {
            dataManager.ClientContext = clientContext;
        }
        #region Cache

        private List<int> GetFromCache(User user,
            UserPermission permission,string accessrole="")
        {
            return this.GetFromCache(user, permission.ToKeyValuePair().Key, accessrole);
        }

        /// <summary>
        /// Picks the cache group: the role as given, or the user's group name. The three-argument
        /// overload normalizes case, so both match the keys SaveToCache writes.
        /// </summary>
        private List<int> GetFromCache(User user, string accessPage, string accessrole="")
        {
            string companyCode = user.Company.Code.ToLower();
            string groupName = string.Empty;
            if (string.IsNullOrWhiteSpace(accessrole))
            {
                  groupName = user.GroupName.ToUpper();
            }
            else
            {
                groupName = accessrole;
            }
                return this.GetFromCache(companyCode, groupName, accessPage);
        }

        /// <summary>
        /// Returns null when the company, group or page is missing, and callers treat that as a
        /// miss. Reading this[companyCode] also creates an empty entry for a company not seen
        /// before.
        /// </summary>
        private List<int> GetFromCache(string companyCode, string groupName, string accessPage)
        {
            lock (permissionListLock)
            {
                companyCode = companyCode.ToLower();
                if (this[companyCode] != null)
                {
                    groupName = groupName.ToUpper();
                    var dict = (Dictionary<string, Dictionary<string, List<int>>>)this[companyCode];
                    if (dict.ContainsKey(groupName))
                    {
                        accessPage = accessPage.ToUpper();
                        var userGroupDic = dict[groupName];
                        if (userGroupDic.ContainsKey(accessPage))
                        {
                            return userGroupDic[accessPage];
                        }
                    }
                }
                return null;
            }
        }

        private void SaveToCache(User user, List<UserAccess> userAccessData)
        {
            var companyCode = user.Company.Code.ToLower();
            var groupName = user.GroupName.ToUpper();
            SaveToCache(companyCode, groupName, userAccessData);
        }

        /// <summary>
        /// Returns without change on null or empty data. The page key is taken from the rows
        /// themselves, so all rows must carry the same page. Example: rows (orders, 1), (orders, 2)
        /// and (orders, 1) store [1, 2] under "ORDERS", replacing any earlier list for that group
        /// and page.
        /// </summary>
        private void SaveToCache(string companyCode, string groupName, List<UserAccess> userAccessData)
        {
            if (userAccessData == null || userAccessData.Count == 0)
            {
                return;
            }

            lock (permissionListLock)
            {
                companyCode = companyCode.ToLower();
                var dict = (Dictionary<string, Dictionary<string, List<int>>>)this[companyCode];

                groupName = groupName.ToUpper();
                if (!dict.ContainsKey(groupName))
                {
                    dict.Add(groupName, new Dictionary<string, List<int>>());
                }
                var key = userAccessData.Select(d => d.AccessPage).Distinct().SingleOrDefault().ToUpper();
                var value = userAccessData.Select(d => d.AccessFunc).Distinct().ToList();

                if (!dict[groupName].ContainsKey(key))
                {
                    dict[groupName].Add(key, value);
                }
                else
                {
                    dict[groupName][key] = value;
                }
            }
        }

        #endregion #region Cache

        #endregion Methodss
    }
}
