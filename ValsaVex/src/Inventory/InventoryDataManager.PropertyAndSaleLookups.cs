/*
 * Answers lookup and sales questions against the shared ClientContext: finding property
 * sub-allocations and categories by id or name, building a branch's next invoice number, fetching
 * the online sale status and checking whether a reservation already has a sale. The lookups return
 * null when no row matches.
 */
using ValsaVex.Maintenance.Data;
using ValsaVex.Sales.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValsaVex.Inventory
{
    public partial class InventoryDataManager : DataManager
    {
        /// <summary>
        /// Validate Sub Allocation Id
        /// </summary>
        /// <param name="code"></param>
        public ProductPropertySubAllocation ValidatePropertySubAllocationById(int code)
        {
            // SingleOrDefault gives null when no row has this id and throws if more than one does.
            var subAllocation = ClientContext.ProductPropertySubAllocation.Where(ProductPropertySubAllocationPredicate.IsIdexist(code)).SingleOrDefault();
            if (subAllocation != null) return subAllocation;
            return null;
        }

        /// <summary>
        /// Validate Sub Allocation CategoryName
        /// </summary>
        /// <param name="categoryName"></param>
        public PropertyCategory ValidatePropertySubAllocationCategoryName(string categoryName)
        {
            // Surrounding spaces are trimmed and the name is lowercased before matching, and only
            // active categories are considered.
            var tmpName = categoryName.Trim();
            var subAllocationCategoryName = ClientContext.PropertyCategory.Where(PropertyCategoryPredicate.IsCategoryNameExists(tmpName.ToLower())).Where(PropertyCategoryPredicate.iSActive(true)).SingleOrDefault();
            if (subAllocationCategoryName != null) return subAllocationCategoryName;
            return null;
        }

        /// <summary>
        /// Validate Sub Allocation Category Id
        /// </summary>
        /// <param name="categoryid"></param>
        public PropertyCategory ValidatePropertySubAllocationCategoryId(int categoryid)
        {
            var subAllocationCategoryId = ClientContext.PropertyCategory.Where(PropertyCategoryPredicate.IsIdIn(categoryid)).SingleOrDefault();
            if (subAllocationCategoryId != null) return subAllocationCategoryId;
            return null;
        }
        public int getInvoiceNumberForBranch(int branchNumber)
        {
            int invNum = 0;
            // Takes the branch's highest invoice so the new number follows the latest one.
            var query = ClientContext.SaleControls.Where(u => u.BranchCode == branchNumber).OrderByDescending(u => u.Invoice).FirstOrDefault();

            if (query != null && query.Invoice > 0)
            {
                // Drops the branch code digits as the prefix and adds one to the rest, so
                // 101245 gives 245 + 1 = 246 and then 101246.
                invNum = (int.Parse(query.Invoice.ToString().Remove(0, branchNumber.ToString().Length))) + 1;

                // The branch digits and the incremented remainder are joined as text and parsed
                // back, so a result past the int range makes int.Parse throw.
                return int.Parse(string.Format("{0}{1}", branchNumber, invNum));
            }
            // With no earlier invoice, the first number is the branch followed by 1, so branch 101
            // gives 1011.
            return int.Parse(string.Format("{0}{1}", branchNumber, 1));

        }

        public SaleStatus getOnlineSalesStaus()
        {
            // Single throws unless exactly one status description contains "Online".
            var query = ClientContext.SaleStatus.Where(i => i.StatusDescrip.Contains("Online")).Single();

            return query;
        }

        public bool IsSaleAlocatedForReservationNumber(string ReservationNumber)
        {
            // The reservation number is matched against NotesInv, so any sale carrying it counts
            // as allocated.
            int query = ClientContext.SaleControls.Where(i => i.NotesInv == ReservationNumber).Count();
            if (query > 0)
            {
                return true;
            }
            return false;
        }

        public PropertyCategory GetProductNameByProductCode(int propertyId)
        {
            // Runs the same id lookup as ValidatePropertySubAllocationCategoryId, so it returns
            // null when there is no match.
            return ClientContext.PropertyCategory.Where(PropertyCategoryPredicate.IsIdIn(propertyId)).SingleOrDefault();
        }
    }
}
