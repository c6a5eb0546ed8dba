/*
 * Runs accounting work on one AccountingDataManager, created per username, and shares that data
 * manager's client context with the base class and with every sibling manager. The sibling data
 * and business managers are created lazily, and the property getters hand each one the shared
 * context on first access. The external accounting methods list accounting group names, check
 * whether an account name is already mapped in a group, and add a mapping. AddMapping rejects a
 * duplicate name/group pair first. It then inserts the row, submits, logs and completes inside one
 * TransactionScope, and returns the row's Code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using ValsaVex.Security;
using ValsaVex.Accounts.Data;
using ValsaVex.External.Xero;
using ValsaVex.External.Xero.Data;

namespace ValsaVex.Accounts
{
    public class AccountingManager : BusinessManager
    {
        /// <summary>
        /// Created in InitManagers; its ClientContext is the one every other manager here is given.
        /// </summary>
        AccountingDataManager dataManager;
        /// <summary>
        /// None of these lazy helpers is built until its property getter first runs, so helpers
        /// that are never used cost nothing.
        /// </summary>
        Lazy<ValsaVex.Sales.SalesDataManager> salesDataManager;
        Lazy<ValsaVex.Purchasing.PurchasingDataManager> purchasingDataManager;
        Lazy<ValsaVex.Sales.SalesManager> salesManager;
        Lazy<ValsaVex.Inventory.ProductManager> productManager;
        Lazy<ValsaVex.Maintenance.MaintenanceManager> maintenanceManager;
        Lazy<ValsaVex.Purchasing.PurchasingManager> purchasingManager;
        Lazy<ValsaVexManager> valsaVexManager;

        /// <summary>
        /// Passes no user, so InitManagers builds the data managers with an empty username and the
        /// business managers with a null user and screen name.
        /// </summary>
        public AccountingManager()
        {
            InitManagers();
        }


        public AccountingManager(User user)
            : base(user)
        {
            InitManagers(user);
        }

        public AccountingManager(User user, string screenName)
            : base(user, screenName)
        {
            InitManagers(user, screenName);
        }

        /// <summary>
        /// The username falls back to an empty string when user is null or has no username; the
        /// business managers get user and screenName exactly as passed, nulls included.
        /// </summary>
        void InitManagers(User user = null, string screenName = null)
        {
            string username = string.Empty;
            if (user != null && !string.IsNullOrEmpty(user.Username))
            {
                username = user.Username;
            }
            dataManager = new AccountingDataManager(username);
            // Makes this manager work on the data manager's client context, the same context each
            // lazy helper later receives.
            ShareClientContext(dataManager.ClientContext);

            salesDataManager = DataManager.CreateLazyInstance<ValsaVex.Sales.SalesDataManager>(username);
            purchasingDataManager = DataManager.CreateLazyInstance<ValsaVex.Purchasing.PurchasingDataManager>(username);

            salesManager = CreateLazyInstance<ValsaVex.Sales.SalesManager>(user, screenName);
            productManager = CreateLazyInstance<ValsaVex.Inventory.ProductManager>(user, screenName);
            maintenanceManager = CreateLazyInstance<ValsaVex.Maintenance.MaintenanceManager>(user, screenName);
            purchasingManager = CreateLazyInstance<ValsaVex.Purchasing.PurchasingManager>(user, screenName);
            valsaVexManager = CreateLazyInstance<ValsaVexManager>(user, screenName);
        }

        #region Data Manager

        /// <summary>
        /// On the first read, Value inside the if creates the instance, and its ClientContext is
        /// then replaced with this manager's. Later reads return the same instance without touching
        /// it. Reading the Lazy field directly would skip this step and leave the instance on its
        /// own context.
        /// </summary>
        ValsaVex.Sales.SalesDataManager SalesDataManager
        {
            get
            {
                if (!salesDataManager.IsValueCreated)
                {
                    salesDataManager.Value.ClientContext = this.dataManager.ClientContext;
                }
                return salesDataManager.Value;
            }
        }

        ValsaVex.Purchasing.PurchasingDataManager PurchasingDataManager
        {
            get
            {
                if (!purchasingDataManager.IsValueCreated)
                {
                    purchasingDataManager.Value.ClientContext = this.dataManager.ClientContext;
                }
                return purchasingDataManager.Value;
            }
        }

        #endregion

        #region Business Manager

        /// <summary>
        /// Same first-access pattern as the data manager properties, but the context is passed
        /// through ShareClientContext.
        /// </summary>
        ValsaVexManager ValsaVexManager
        {
            get
            {
                if (!valsaVexManager.IsValueCreated)
                {
                    valsaVexManager.Value.ShareClientContext(this.dataManager.ClientContext);
                }
                return valsaVexManager.Value;
            }
        }

        ValsaVex.Inventory.ProductManager ProductManager
        {
            get
            {
                if (!productManager.IsValueCreated)
                {
                    productManager.Value.ShareClientContext(this.dataManager.ClientContext);
                }
                return productManager.Value;
            }
        }

        ValsaVex.Sales.SalesManager SalesManager
        {
            get
            {
                if (!salesManager.IsValueCreated)
                {
                    salesManager.Value.ShareClientContext(this.dataManager.ClientContext);
                }
                return salesManager.Value;
            }
        }

        ValsaVex.Maintenance.MaintenanceManager MaintenanceManager
        {
            get
            {
                if (!maintenanceManager.IsValueCreated)
                {
                    maintenanceManager.Value.ShareClientContext(this.dataManager.ClientContext);
                }
                return maintenanceManager.Value;
            }
        }

        ValsaVex.Purchasing.PurchasingManager PurchasingManager
        {
            get
            {
                if (!purchasingManager.IsValueCreated)
                {
                    purchasingManager.Value.ShareClientContext(this.dataManager.ClientContext);
                }
                return purchasingManager.Value;
            }
        }

        #endregion

        #region External Accounting

        /// <summary>
        /// Each pair in the mapping is split key-to-code and value-to-name: Sale fills
        /// XeroAccountCode/XeroAccountName, and Asset and Cost fill their own columns. Rows added
        /// here are always marked as not a payment group and have no branch. Null mapping or a null
        /// or empty groupName throws before any lookup.
        /// </summary>
        public int AddMapping(XeroAccountMapping mapping, string groupName)
        {
            mapping.ThrowIfNull<ArgumentNullException>("mapping");
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");

            // The duplicate test matches on mapping name and group name only, so the same name may
            // be mapped again under a different group.
            if (this.MappingExists(mapping, groupName))
                throw new InvalidOperationException(string.Format("Account reference '{0}' has already been mapped under accounting group '{1}'", mapping.Name, groupName));

            // If SubmitChanges or Log throws, Complete is never reached and the inserted row is
            // rolled back when the scope is disposed.
            using (var scope = new TransactionScope())
            {
                var acctMapping = new XeroAccountMappings()
                {
                    ValsaVexAccount = mapping.Name,
                    GroupName = groupName,
                    XeroAccountCode = mapping.Sale.Key,
                    XeroAccountName = mapping.Sale.Value,
                    AssetAccountCode = mapping.Asset.Key,
                    AssetAccountName = mapping.Asset.Value,
                    CostAccountCode = mapping.Cost.Key,
                    CostAccountName = mapping.Cost.Value,
                    IsPaymentGroup = false,
                    BranchName = null
                };
                this.dataManager.ClientContext.XeroAccountMappings.InsertOnSubmit(acctMapping);
                // The row is written here, and Code is read only after this call.
                this.dataManager.ClientContext.SubmitChanges();

                // Example: group "Retail", reference "Phones", sale "Sales" with code "200" gives
                // "Group:Retail,AccRef:Phones,Sales:Sales(200),Asset:...", with the asset and cost
                // pairs following in the same name(code) form.
                string log = string.Format("Group:{0},AccRef:{1},Sales:{2}({3}),Asset:{4}({5}),Cost:{6}({7})", groupName,
                    acctMapping.ValsaVexAccount, acctMapping.XeroAccountName, acctMapping.XeroAccountCode, acctMapping.AssetAccountName, acctMapping.AssetAccountCode,
                    acctMapping.CostAccountName, acctMapping.CostAccountCode);
                Log(LogAction.AddXeroAccountMapping, log, "");
                scope.Complete();

                return acctMapping.Code;
            }
        }

        /// <summary>
        /// ToList runs the query at once, so the caller gets a filled list rather than a deferred
        /// query on the shared context.
        /// </summary>
        public IList<string> GetAccountingGroupNames()
        {
            return this.dataManager.ClientContext.XeroAccountingGroups.Select(XeroAccountingGroupsSelector.GetName()).ToList();
        }

        /// <summary>
        /// Counts rows matching both the name and the group predicates; any count above zero means
        /// the pair is taken. It repeats AddMapping's argument checks so it can be called on its
        /// own.
        /// </summary>
        public bool MappingExists(XeroAccountMapping mapping, string groupName)
        {
            mapping.ThrowIfNull<ArgumentNullException>("mapping");
            groupName.ThrowIfNullOrEmpty<ArgumentException>("groupName is null or empty");

            return this.dataManager.CountAccountMappingsByPredicates(XeroAccountMappingsPredicate.NameIs(mapping.Name), XeroAccountMappingsPredicate.GroupNameIs(groupName)) > 0;
        }

        #endregion
    }
}
