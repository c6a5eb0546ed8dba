/*
 * Resolves Xero account mappings for one accounting group. The factory checks a group name, and
 * for payment lists a branch name, before building a list object. Each list gets the factory's
 * client context, so ShareClientContext must be called on the factory before GetMappingList or
 * GetPaymentMappingList. XeroAccountMappingList reads a group's mappings from XeroDataManager and
 * keeps parsed single mappings in a per-instance cache, so repeated name look-ups on one instance
 * skip the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.External.Xero.Data;

namespace ValsaVex.External.Xero
{
    // This class is the client version for XeroAccountMappings.
    public class XeroAccountMappingList : BusinessManager
    {
        /// <summary>
        /// Reads mapping rows; it only sees the client database once ShareClientContext has passed
        /// it a context.
        /// </summary>
        private XeroDataManager dataManager;
        /// <summary>
        /// Parsed mappings this instance has found by name; entries are only ever added.
        /// </summary>
        List<XeroAccountMapping> cacheList = new List<XeroAccountMapping>();

        public XeroAccountMappingList(string groupName)
        {
            dataManager = new XeroDataManager();
            GroupName = groupName;
        }

        public string GroupName { get; private set; }

        public override void ShareClientContext(ValsaVex.Db.CpContext clientContext)
        {
            // The data manager gets the context before the base class does, so both query the same
            // client database.
            dataManager.ClientContext = clientContext;
            base.ShareClientContext(clientContext);
        }

        public XeroAccountMapping GetByName(string name)
        {
            // Empty and null names are checked by ThrowIfNullOrEmpty before either the cache or
            // the database is queried.
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");

            // Determine whether it is already loaded
            var mapping = GetByNameFromCache(name);
            if (mapping != null)
                return mapping;

            // Load from the database
            XeroAccountMappings dbMapping = null;
            using (DataManager.CreateNoLockTransaction())
            {
                dbMapping = dataManager.GetAccountMappingsByGroupNameAndAccount(GroupName, name);

            }
            // A name with no row is not cached, so each later call for it queries the database
            // again.
            if (dbMapping == null)
                return null;

            var result = XeroAccountMapping.Parse(dbMapping);

            // Cache it up
            if (result != null)
                cacheList.Add(result);
            return result;
        }

        /// <summary>
        /// Unlike GetByName, this returns raw rows, not parsed XeroAccountMapping objects, and it
        /// neither reads nor fills the cache.
        /// </summary>
        public List<XeroAccountMappings> GetAll()
        {
            List<XeroAccountMappings> resultList = new List<XeroAccountMappings>();
            using (DataManager.CreateNoLockTransaction())
            {
                resultList = dataManager.GetAllAccounMappingsByGroupName(GroupName);
            }
            // Callers get null, not an empty list, when the group has no mappings.
            if (resultList == null || resultList.Count <= 0)
                return null;

            return resultList;
        }

        XeroAccountMapping GetByNameFromCache(string name)
        {
            return cacheList.Where(d => d.Name == name).SingleOrDefault();
        }
    }

    public class XeroAccountMappingListFactory : BusinessManager
    {
        private XeroDataManager dataManager;
        Lazy<BranchList> branchList;

        public XeroAccountMappingListFactory()
        {
            dataManager = new XeroDataManager();
            branchList = new Lazy<BranchList>(() => new BranchList());
        }

        public override void ShareClientContext(ValsaVex.Db.CpContext clientContext)
        {
            dataManager.ClientContext = clientContext;
            base.ShareClientContext(clientContext);
        }

        /// <summary>
        /// Built on first use, because payment lists are the only callers that need branch names.
        /// </summary>
        BranchList BranchList
        {
            get
            {
                // The context is shared only when the BranchList is first created, so a later
                // ShareClientContext on the factory does not reach an existing BranchList.
                if (!branchList.IsValueCreated)
                    branchList.Value.ShareClientContext(dataManager.ClientContext);
                return branchList.Value;
            }
        }

        public XeroAccountMappingList GetMappingList(string accountingGroupName)
        {
            accountingGroupName.ThrowIfNullOrEmpty<ArgumentException>("accoutingGroupName is null or empty");
            ThrowIfInvalidAccountingGroupName(accountingGroupName);
            var result = new XeroAccountMappingList(accountingGroupName);
            // The new list queries through the same context as the factory, which the factory must
            // already hold.
            result.ShareClientContext(dataManager.ClientContext);
            return result;
        }

        public XeroPaymentAccountMappingList GetPaymentMappingList(string accountingGroupName, string branchName)
        {
            accountingGroupName.ThrowIfNullOrEmpty<ArgumentException>("accountingGroupName is null or empty");
            branchName.ThrowIfNullOrEmpty<ArgumentException>("branchName is null or empty");
            ThrowIfInvalidAccountingGroupName(accountingGroupName);
            // Checked after the group name, so an invalid group is reported even when the branch
            // is also invalid.
            if (!BranchList.IsValidBranchName(branchName))
                throw new ArgumentException(string.Format("Branch name '{0}' is not valid", branchName));

            var result = new XeroPaymentAccountMappingList(accountingGroupName, branchName);
            result.ShareClientContext(dataManager.ClientContext);
            return result;
        }

        private void ThrowIfInvalidAccountingGroupName(string name)
        {
            if (!dataManager.IsXeroGroupNameValid(name))
                throw new ArgumentException(string.Format("Accounting group name '{0}' is not valid", name));
        }
    }
}
