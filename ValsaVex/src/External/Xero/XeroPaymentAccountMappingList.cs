/*
 * Looks up payment account mappings for a group and branch fixed at construction, keeping each
 * loaded mapping in an in-memory list so repeat lookups of a name skip the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.External.Xero;
using ValsaVex.External.Xero.Data;
using ValsaVex.Internal;
using ValsaVex.Data;
using System.Data.SqlClient;
using System.Data;

namespace ValsaVex.External.Xero
{
    public class XeroPaymentAccountMappingList : BusinessManager
    {
        private XeroDataManager dataManager;

        public string GroupName { get; private set; }

        public string BranchName { get; private set; }

        /// <summary>
        /// Only grows: entries are never refreshed or removed while this object lives, so later
        /// database changes are not seen for names already loaded.
        /// </summary>
        private List<XeroPaymentAccountMapping> cacheList;

        public XeroPaymentAccountMappingList(string groupName, string branchName)
        {
            dataManager = new XeroDataManager();

            cacheList = new List<XeroPaymentAccountMapping>();

            GroupName = groupName;

            BranchName = branchName;
        }

        /// <summary>
        /// Checks the cache first, then queries by group, branch and name. A name with no row
        /// returns null and is not cached, so every call for it queries the database again.
        /// </summary>
        public XeroPaymentAccountMapping GetByName(string name)
        {
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");

            var xeroPaymentAccountMapping = GetByNameFromCache(name);

            if (xeroPaymentAccountMapping != null)
                return xeroPaymentAccountMapping;

            var xeroAccountMappings = dataManager.GetAccountMappingsByGroupNameAndBranchNameAndPaymentName(GroupName, BranchName, name);

            if (xeroAccountMappings == null)
                return null;

            xeroPaymentAccountMapping = XeroPaymentAccountMapping.Parse(xeroAccountMappings);

            cacheList.Add(xeroPaymentAccountMapping);

            return xeroPaymentAccountMapping;
        }

        private XeroPaymentAccountMapping GetByNameFromCache(string name)
        {
            // The cache is keyed on Name, which Parse fills from ValsaVexAccount. Two cached
            // entries with the same name would make SingleOrDefault throw.
            return cacheList.Where(d => d.Name == name).SingleOrDefault();
        }
    }
}
