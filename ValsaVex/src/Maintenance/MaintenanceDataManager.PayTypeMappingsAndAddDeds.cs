/*
 * Data-access methods for maintenance screens, all working through the shared ClientContext, a
 * LINQ to SQL data context. They add and look up EFTPOS branch mappings, rebuild the pay type rows
 * for every user group, rename a product group along with the products that refer to it, and
 * return catalogue and category records changed since a sync time. They also create, read, update
 * and delete RefAddDed records, and read disclaimer lines, falling back from branch lines to
 * company lines. Because every method shares one context, each SubmitChanges call also flushes any
 * other pending changes already tracked on it. Several list readers return null rather than an
 * empty list when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using System.Linq;
using ValsaVex.Inventory.Data;
using ValsaVex.Maintenance.Data;
using ValsaVex.PaymentMaintenance.Data;
using ValsaVex.Publicmodels.PublicModelInformation;

namespace ValsaVex.Maintenance
{
    public partial class MaintenanceDataManager : DataManager
    {
        #region Other Tasks

        /// <summary>
        /// Add a payment type mapping entry.
        /// </summary>
        public PaymentTypeBranchMappingEntity AddPaymentTypeMappingEntry(PaymentTypeBranchMappingEntity paytypedbmapping)
        {
            var ClientContext = this.ClientContext;
            // Id is set to 0 and read back from ent after SubmitChanges, so the returned entity
            // carries whatever key the context holds once the insert has run.
            var ent = new EftposBranchMapping() { Id = 0, BranchCode = paytypedbmapping.BranchCode, AssignedHostName = paytypedbmapping.AllocatedHost, PaymentTypeId = paytypedbmapping.PaymentTypeId, TillId = paytypedbmapping.TillNumber };
            try
            {
                ClientContext.tblEftposBranchMapping.InsertOnSubmit(ent);
                ClientContext.SubmitChanges();
                return new PaymentTypeBranchMappingEntity()
                {
                    id = ent.Id,
                    BranchCode = ent.BranchCode,
                    PaymentTypeId = ent.PaymentTypeId,
                    TillNumber = ent.TillId,
                    AllocatedHost = ent.AssignedHostName
                };
            }
            catch
            {
                // Any failure while inserting or submitting is swallowed and reported as null, so
                // callers must check for null rather than catch an exception.
                return null;
            }
        }

        public IList<EftposBranchMapping> GetPaymentMethodBranchMappingByBranchName(string branchCode)
        {
            var paytypelist = ClientContext.tblEftposBranchMapping.Where(tblEftposBranchMappingPredicate.IsBranchExists(branchCode)).ToList();
            // ToList never yields null, so in practice only the count matters: a branch with no
            // mappings returns null, not an empty list.
            if (paytypelist != null && paytypelist.Count > 0)
            {
                return paytypelist;
            }
            return null;
        }

        /// <summary>
        /// Remove payment type from user group by pay type selection.
        /// </summary>
        internal bool RemovePayTypeForUserGroupByPayTypeSelection(string oldpaygroup)
        {
            var rmodel = ClientContext;
            // SubmitChanges enlists in this ambient scope, so the delete commits only if Complete
            // is reached before the scope is disposed.
            using (var transaction = new System.Transactions.TransactionScope())
            {
                // SqlMethods.Like takes the argument as the value and each row's PayType as the
                // pattern, so wildcards stored in PayType decide which rows match.
                var paytyperow = rmodel.PaytypeUsergrp.Where(i => SqlMethods.Like(oldpaygroup, i.PayType)).ToList();

                try
                {
                    //Delete that pay type
                    rmodel.PaytypeUsergrp.DeleteAllOnSubmit(paytyperow);
                    rmodel.SubmitChanges();
                }
                catch (Exception)
                {
                    // Leaving the scope without calling Complete rolls back the delete, and the
                    // method reports failure.
                    transaction.Dispose();
                    return false;
                }
                try
                {
                    // Complete marks the scope to commit, and the commit happens when the using
                    // block disposes it.
                    transaction.Complete();
                    return true;
                }
                catch (Exception)
                {
                    // This path also calls Complete and returns true, so every exception thrown by
                    // Complete is reported as success.
                    transaction.Complete();
                    return true;
                }
            }
        }

        /// <summary>
        /// Create new pay type for use group.
        /// </summary>
        internal bool CreatePayTypeForUserGroupByPayTypeSelection(string paymentgroup)
        {
            var rmodel = ClientContext;
            string paygroupName = paymentgroup;
            using (var transaction = new System.Transactions.TransactionScope())
            {
                //Get all user group names
                var usergrp = rmodel.UserGrps.Select(y => y.GroupDescription).Distinct().ToList();

                // Existing rows for this pay type are found with the same reversed Like match used
                // in the remove method, so they can be deleted before the rows are recreated.
                var paytyperow = rmodel.PaytypeUsergrp.Where(i => SqlMethods.Like(paygroupName, i.PayType)).ToList();
                // ToList never returns null, so this flag is true exactly when at least one row
                // matched.
                var paytyperowexist = paytyperow != null && paytyperow.Count > 0;
                try
                {
                    // Deleting first keeps the method repeatable: running it twice for the same
                    // pay type leaves one row per group, not two.
                    if (paytyperowexist)
                    {
                        //Delete that pay type
                        rmodel.PaytypeUsergrp.DeleteAllOnSubmit(paytyperow);
                        rmodel.SubmitChanges();
                    }
                }
                catch (Exception)
                {
                    // A failed delete rolls back inside the scope and returns false before any
                    // insert is attempted.
                    transaction.Dispose();
                    return false;
                }

                //Create pay type for that group
                if (usergrp != null && usergrp.Count > 0)
                {
                    // One row is built per distinct group description. For example, groups "Admin"
                    // and "Sales" produce two rows, both with PayType set to paymentgroup and
                    // Visible set to true.
                    var paytyplist = new List<PaytypeUsergrp>();
                    foreach (string usrgrp in usergrp)
                    {
                        paytyplist.Add(new PaytypeUsergrp()
                                        {
                                            PayType = paygroupName,
                                            UsrGrp = usrgrp,
                                            Visible = true
                                        });
                    }

                    // If the insert throws, the exception leaves the using block without Complete,
                    // so the earlier delete is rolled back too and the caller sees the exception
                    // rather than false.
                    if (paytyplist.Count > 0)
                    {
                        rmodel.PaytypeUsergrp.InsertAllOnSubmit(paytyplist);
                        rmodel.SubmitChanges();
                    }
                }
                try
                {
                    // If there are no user groups, the transaction still completes, so the method
                    // ends up deleting the pay type's rows and inserting nothing.
                    transaction.Complete();
                    return true;
                }
                catch (Exception)
                {
                    transaction.Dispose();
                    return false;
                }
            }
        }

        /// <summary>
        /// Is surcharge product entry exists by barcode.
        /// </summary>
        /// <param name="productbarcode"></param>
        public bool IsSurchargeProductEntryExistsByBarcode(string productbarcode)
        {
            // A count above zero means at least one product matched the barcode predicate.
            if (ClientContext.AccTypeLists.Where(AccTypeListPredicate.IsBarcodeExist(productbarcode)).Count() > 0)
            { return true; }
            return false;
        }

        public List<RefProductGroup> GetListOfRefProductGroup()
        {
            // Groups with a null or empty ProdGroup are excluded, and the rest are sorted by name.
            return ClientContext.RefProductGroups.Where(t => t.ProdGroup != null && t.ProdGroup != string.Empty).OrderBy(t => t.ProdGroup).ToList();
        }

        public void UpdateRefProdGroupDescByListOfIDs(string description, List<int> idlist)
        {
            ValsaVex.Db.CpContext rmodel = ClientContext;
            // idlist.Contains is applied to the GroupId column, so only the listed groups are
            // loaded. The trimmed description is written to their Cat0 field, and an empty idlist
            // changes nothing.
            rmodel.RefProductGroups.Where(a => idlist.Contains(a.GroupId)).ToList().ForEach(m => m.Cat0 = description.Trim());
            // This submit also flushes any other changes pending on the shared context.
            rmodel.SubmitChanges();
        }
        #endregion
        #region General Tasks
        public IList<AccCat0> GetCategoryZeroLastmodifiedUTC(DateTimeOffset? syncRequestedDateValueUTC)
        {
            // The local variable shadows the ClientContext property for the rest of the method.
            ValsaVex.Db.CpContext ClientContext = this.ClientContext;
            List<AccCat0> tbl_acccatzero = new List<AccCat0>();
            bool syncDateValueProvided = syncRequestedDateValueUTC.HasValue;

            // The query runs inside the scope returned by CreateNoLockTransaction, which is
            // disposed once the list has been read.
            using (CreateNoLockTransaction())
            {
                try
                {
                    if (syncDateValueProvided)
                    {
                        // Each ModifiedDateUTC is rebuilt as a DateTimeOffset at zero offset
                        // before the comparison, so the stored value is treated as UTC. A stored
                        // 10:00 is compared as 10:00 +00:00, and a record stamped exactly at the
                        // requested instant is included by the >= test.
                        tbl_acccatzero = ClientContext.AccCat0.Where(y => y.ModifiedDateUTC != null
                                    && new DateTimeOffset(y.ModifiedDateUTC.Year, y.ModifiedDateUTC.Month, y.ModifiedDateUTC.Day, y.ModifiedDateUTC.Hour, y.ModifiedDateUTC.Minute, y.ModifiedDateUTC.Second, y.ModifiedDateUTC.Millisecond, TimeSpan.Zero)
                                     >= syncRequestedDateValueUTC.Value).OrderBy(i => i.ID).ToList();
                    }
                    else
                    {
                        //If requestDate value is not provided , we return all single categories
                        tbl_acccatzero = ClientContext.AccCat0.OrderBy(o => o.ID).ToList();
                    }
                }
                catch (Exception err)
                {
                    // The exception is swallowed, so the list stays empty and the method returns
                    // null, just as it does when no rows match.
                    err.Message.ToString();
                }
            }
            // An empty result is returned as null, so callers must treat null as "nothing
            // changed".
            if (!tbl_acccatzero.Any())
            {
                return null;
            }
            return tbl_acccatzero;
        }
        public IList<AccCat0> GetCategoryZeroLastmodified(DateTime? syncRequestedDateValue)
        {
            ValsaVex.Db.CpContext ClientContext = this.ClientContext;
            List<AccCat0> tbl_acccatzero = new List<AccCat0>();
            bool syncDateValueProvided = syncRequestedDateValue.HasValue;

            using (CreateNoLockTransaction())
            {
                if (syncDateValueProvided)
                {
                    // The local-time ModifiedDate is compared here, unlike the UTC variant. There
                    // is no try block, so query exceptions reach the caller.
                    tbl_acccatzero = ClientContext.AccCat0.Where(y => y.ModifiedDate != null && y.ModifiedDate >= syncRequestedDateValue.Value).OrderBy(i => i.ID).ToList();
                }
                else
                {
                    //If requestDate value is not provided , we return all single categories
                    tbl_acccatzero = ClientContext.AccCat0.OrderBy(o => o.ID).ToList();
                }
            }

            if (!tbl_acccatzero.Any())
            {
                return null;
            }
            return tbl_acccatzero;
        }

        public bool ProductGroupChangeName(string oldname, string newname, int productgroupid)
        {
            string oldgroupName = oldname;
            string newgroupName = newname;
            int groupid = productgroupid;

            // Blank names or a group id of 0 throw a NullReferenceException carrying the message
            // below, before any database work.
            if (string.IsNullOrWhiteSpace(oldgroupName) || string.IsNullOrWhiteSpace(newgroupName) || groupid == 0)
            {
                throw new NullReferenceException("Group old name and grpup new name and group id cant be null.");
            }

            using (System.Transactions.TransactionScope tran = new System.Transactions.TransactionScope())
            {
                var ctx = ClientContext;
                // The name is compared case-insensitively through ToLower on both sides.
                // SingleOrDefault throws if more than one row matches the id and name.
                var selectentry = ctx.RefProductGroups.SingleOrDefault(u => u.GroupId == groupid && u.ProdGroup.ToLower() == oldgroupName.ToLower());
                if (selectentry != null)
                {
                    selectentry.ProdGroup = newgroupName;
                    selectentry.ModifiedDate = System.DateTime.Now;
                    selectentry.ModifiedDateUTC = System.DateTime.UtcNow;
                    ctx.SubmitChanges();
                }
                // Products refer to their group by name in ProdGroupId, not by the numeric id.
                // They are matched case-insensitively and renamed even when no group row was found
                // above.
                var productlist = ctx.AccTypeLists.Where(u => u.ProdGroupId.ToLower() == oldgroupName.ToLower()).ToList();
                if (productlist != null && productlist.Any())
                {
                    foreach (AccTypeList item in productlist)
                    {
                        item.ProdGroupId = newgroupName;
                        item.LastModified = DateTime.Now;
                        item.ModifiedDateUTC = DateTime.UtcNow;
                        // Each product is submitted separately, but every submit sits inside the
                        // scope, so a failure partway through rolls back both the group rename and
                        // the earlier product renames.
                        ctx.SubmitChanges();
                    }
                }
                // Only reaching Complete commits the work. The method either returns true or
                // throws, and never returns false.
                tran.Complete();
                return true;
            }
        }
        #endregion

        #region Catalogue sync
        /// <summary>
        /// Get the catalogue groups list.
        /// </summary>
        /// <param name="syncRequestedDateValue">If sync date is passed only the records greterthan or equal to the value is returned.</param>
        public IList<RefProductGroup> GetCatalogueGroupList(DateTime? syncRequestedDateValue)
        {
            ValsaVex.Db.CpContext ClientContext = this.ClientContext;
            List<RefProductGroup> groupList = new List<RefProductGroup>();

                // Without a sync date every group is returned. Unlike the parameterless overload,
                // this query does not run inside CreateNoLockTransaction.
                if (syncRequestedDateValue.HasValue)
                {
                    groupList = ClientContext.RefProductGroups.Where(RefProductGroupPredicate.IsDateModifiedGreaterthan(syncRequestedDateValue.Value)).OrderBy(o => o.GroupId).ToList();
                }
                else
                {
                    groupList = ClientContext.RefProductGroups.OrderBy(i => i.GroupId).ToList();
                }


            if (!groupList.Any())
            {
                return null;
            }
            return groupList;
        }
        /// <summary>
        /// Get the catalogue groups list.
        /// </summary>
        /// <param name="syncRequestedDateValueutc">If sync date is passed only the records greterthan or equal to the value is returned.</param>
        public IList<RefProductGroup> GetCatalogueGroupListUTC(DateTimeOffset? syncRequestedDateValueutc)
        {
            ValsaVex.Db.CpContext ClientContext = this.ClientContext;
            List<RefProductGroup> groupList = new List<RefProductGroup>();

            if (syncRequestedDateValueutc.HasValue)
            {
                // The DateTimeOffset is passed to RefProductGroupPredicate.isCreatedDateGreaterUTC
                // to build the filter, and results are ordered by GroupId as in the other
                // overloads.
                groupList = ClientContext.RefProductGroups.Where(RefProductGroupPredicate.isCreatedDateGreaterUTC(syncRequestedDateValueutc.Value)).OrderBy(o => o.GroupId).ToList();
            }
            else
            {
                groupList = ClientContext.RefProductGroups.OrderBy(i => i.GroupId).ToList();
            }


            if (!groupList.Any())
            {
                return null;
            }
            return groupList;
        }
        /// <summary>
        /// Get the catalogue group list.
        /// </summary>
        public IList<RefProductGroup> GetCatalogueGroupList()
        {
            var ctx = ClientContext;
            List<RefProductGroup> groupList = new List<RefProductGroup>();
            using (CreateNoLockTransaction())
            {
                groupList = ctx.RefProductGroups.OrderBy(o => o.GroupId).ToList();
                // The method returns from inside the using block, so the no-lock scope is disposed
                // after the list has been read. An empty table yields null.
                return groupList.Any() ? groupList : null;
            }
        }
        #endregion
        #region ProductGroup
        /// <summary>
        /// Gets all acc cat4s.
        /// </summary>
        public IList<AccCat4s> GetAllAccCat4s()
        {
            // Only the rows selected by AccCat4s.IsSet(true) are returned. An empty result comes
            // back as an empty list, not null.
            return ClientContext.AccCat4s.Where(AccCat4s.IsSet(true)).ToList();
        }

        #endregion
        #region Plans
        public int CountRefAddDedByPlanCatId(int id)
        {
            // The count is useful for checks such as whether any records still reference a plan
            // category.
            return ClientContext.RefAddDeds.Where(RefAddDedsPredicate.PlanCategoryIdIs(id)).Count();
        }

        public int CountRefAddDedByName(string name)
        {
            return ClientContext.RefAddDeds.Where(RefAddDedsPredicate.NameIs(name)).Count();
        }

        /// <summary>
        /// //Gets the ref add ded by id.
        /// </summary>
        /// <param name="id">The id.</param>
        public RefAddDed GetRefAddDed(int id)
        {
            // SingleOrDefault returns null when no record has the id, and throws if more than one
            // does.
            return ClientContext.RefAddDeds.Where(RefAddDedsPredicate.IdIs(id)).SingleOrDefault();
        }
        /// <summary>
        /// //Gets the ref add deds.
        /// </summary>
        /// <param name="ids">The ids.</param>
        public List<RefAddDed> GetRefAddDeds(List<int> ids)
        {
            return ClientContext.RefAddDeds.Where(RefAddDedsPredicate.IdIn(ids)).ToList();
        }

        /// <summary>
        /// Deletes the ref add ded.
        /// </summary>
        /// <param name="id">The id.</param>
        public int DeleteRefAddDed(int id)
        {
            // The result of ContextExtension.DeleteByPrimaryKey is passed straight through to the
            // caller.
            return ValsaVex.Db.ContextExtension.DeleteByPrimaryKey(ClientContext.RefAddDeds, id);
        }
        /// <summary>
        /// Inserts the ref add ded.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="showOnInvoice">if set to <c>true</c> [show on invoice].</param>
        /// <param name="revFromCarrier">if set to <c>true</c> [rev from carrier].</param>
        /// <param name="showRevOnInvoice">if set to <c>true</c> [show rev on invoice].</param>
        /// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
        /// <param name="planCategoryId">The plan category id.</param>
        public RefAddDed InsertRefAddDed(
string name,
double amount,
bool showOnInvoice,
bool revFromCarrier,
bool showRevOnInvoice,
bool isReadOnly,
int planCategoryId,
bool showInAddDed1,
bool showInAddDed2,
bool showInAddDed3)
        {
            // New records always start with Discontinued set to false. The showRevOnInvoice flag
            // is stored in AddDedDescAmt.
            RefAddDed refAddDed = new RefAddDed()
            {
                AddDedDesc = name,
                Discontinued = false,
                AddDedAmnt = amount,
                ShowOnInvoice = showOnInvoice,
                RevFromCarrier = revFromCarrier,
                AddDedDescAmt = showRevOnInvoice,
                ReadOnly = isReadOnly
            };

            // A plan category id of zero or less means no category. PlanCatId is stored as null
            // and all three ShowInAddDed flags are forced to false, so with planCategoryId 0 and
            // showInAddDed1 true the stored flag is false.
            if (planCategoryId <= 0)
            {
                refAddDed.PlanCatId = null;
                refAddDed.ShowInAddDed1 = false;
                refAddDed.ShowInAddDed2 = false;
                refAddDed.ShowInAddDed3 = false;
            }
            else
            {
                refAddDed.PlanCatId = planCategoryId;
                refAddDed.ShowInAddDed1 = showInAddDed1;
                refAddDed.ShowInAddDed2 = showInAddDed2;
                refAddDed.ShowInAddDed3 = showInAddDed3;
            }

            var ctx = ClientContext;
            ctx.RefAddDeds.InsertOnSubmit(refAddDed);
            ctx.SubmitChanges();
            // The returned entity is the instance submitted to the context, so any values the
            // context fills in during the insert are visible on it.
            return refAddDed;
        }
        /// <summary>
        /// Updates the ref add ded.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="name">The name.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="showOnInvoice">if set to <c>true</c> [show on invoice].</param>
        /// <param name="revFromCarrier">if set to <c>true</c> [rev from carrier].</param>
        /// <param name="showRevOnInvoice">if set to <c>true</c> [show rev on invoice].</param>
        /// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
        /// <param name="planCategoryId">The plan category id.</param>
        public void UpdateRefAddDed(
int id,
string name,
double amount,
bool showOnInvoice,
bool revFromCarrier,
bool showRevOnInvoice,
bool isReadOnly,
int planCategoryId,
bool showInAddDed1,
bool showInAddDed2,
bool showInAddDed3)
        {
            var ctx = ClientContext;
            // If no record has this id, refAddDed is null and the next assignment throws a
            // NullReferenceException.
            var refAddDed = ctx.RefAddDeds.Where(RefAddDedsPredicate.IdIs(id)).SingleOrDefault();
            refAddDed.Id = id;
            refAddDed.AddDedDesc = name;
            // Updating always clears Discontinued, so saving a discontinued record makes it active
            // again.
            refAddDed.Discontinued = false;
            refAddDed.AddDedAmnt = amount;
            refAddDed.ShowOnInvoice = showOnInvoice;
            refAddDed.RevFromCarrier = revFromCarrier;
            refAddDed.AddDedDescAmt = showRevOnInvoice;
            refAddDed.ReadOnly = isReadOnly;
            // This applies the same rule as the insert method: a category id of zero or less
            // stores a null PlanCatId and false for all three flags. For example, planCategoryId
            // -1 with showInAddDed2 true stores null and false.
            refAddDed.PlanCatId = planCategoryId <= 0 ? (int?)null : planCategoryId;
            refAddDed.ShowInAddDed1 = planCategoryId > 0 ? showInAddDed1 : false;
            refAddDed.ShowInAddDed2 = planCategoryId > 0 ? showInAddDed2 : false;
            refAddDed.ShowInAddDed3 = planCategoryId > 0 ? showInAddDed3 : false;
            ctx.SubmitChanges();
        }
        #endregion
        #region BranchDisclaimer
        public List<string> GetBranchDisclaimerLinesByType(string type, string branchName)
        {
            // Lines are ordered by OrderNo, filtered to the given type and branch, and projected
            // to their text through RefDisclaimers.GetLine.
            return ClientContext.RefDisclaimers.OrderBy(d => d.OrderNo).Where(RefDisclaimers.TypeIs(type)).Where(RefDisclaimers.BranchNameIs(branchName))
                .Select(RefDisclaimers.GetLine())
                .ToList();
        }

        public List<string> GetCompanyDisclaimerLinesByType(string type)
        {
            return ClientContext.RefDisclaimers.OrderBy(d => d.OrderNo).Where(RefDisclaimers.TypeIs(type)).Where(RefDisclaimers.IsCompany())
                .Select(RefDisclaimers.GetLine())
                .ToList();
        }

        public List<string> GetDefaultDisclaimerLinesByType(string type, string branchName = "")
        {
            // The type is validated through the ThrowIfNullOrEmpty extension before any query
            // runs.
            type.ThrowIfNullOrEmpty<ArgumentException>(new object[] { "type is null or empty" });
            List<string> list = new List<string>();

            // Branch-specific lines take priority. The company lines are used when branchName is
            // empty, or when the branch has no lines of this type: "North" with zero lines falls
            // back to the company lines.
            if (!string.IsNullOrEmpty(branchName))
            {
                list = GetBranchDisclaimerLinesByType(type, branchName);

                if (list.Count > 0)
                {
                    return list;
                }
            }

            return GetCompanyDisclaimerLinesByType(type);
        }
        #endregion
    }
}
