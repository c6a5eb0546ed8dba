/*
 * Reads branch data from the client database's SalesRepList table and maps rows to Branch objects.
 * Every query goes through one lazily built DbRepository over a lazily created DataContext, inside
 * a no-lock transaction from DataManager that is disposed when the method returns. Which rows
 * count as branches or sales reps is decided by SalesRepListsSelector and SalesRepListsPredicate.
 * LoadBranch fills Branch objects taken from invoices and their payments with the stored branch
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Data;
using ValsaVex.Db;
using ValsaVex.Sales;
using System.Data.Linq;
using System.Linq.Expressions;

namespace ValsaVex
{
    public class BranchList : BusinessManager
    {

        /// <summary>
        /// Created from DbFactory on first read; a caller may supply its own context through the
        /// setter, but only before SalesRepListRepository is first used, because the repository
        /// keeps the context it was built with.
        /// </summary>
        DataContext _context;
        internal DataContext Context {
            get
            {
                if (this._context == null)
                {
                    this._context = DbFactory.Instance.CreateClientDataContext();
                }
                return this._context;
            }
            set
            {
                this._context = value;
            }
        }


        /// <summary>
        /// Built once over Context and reused by every query in this manager.
        /// </summary>
        DbRepository<SalesRepList> _salesRepListRepository;
        DbRepository<SalesRepList> SalesRepListRepository 
        {
            get
            {
                if (_salesRepListRepository == null)
                {
                    _salesRepListRepository = new DbRepository<SalesRepList>(Context);
                }
                return _salesRepListRepository;
            }
        }


        /// <summary>
        /// Gets the branch.
        /// </summary>
        /// <returns></returns>
        public IList<Branch> GetAll()
        {
            // The using block makes the query run inside the transaction, which ends when the
            // method returns.
            using (var ts = DataManager.CreateNoLockTransaction())
            {
                return SalesRepListRepository.SelectAllOf<Branch>(SalesRepListsSelector.GetBranch(), SalesRepListsPredicate.IsBranch());
            }
        }
        public Branch getBranchByName(string branchname)
        {
            using (var ts = DataManager.CreateNoLockTransaction())
            {
                return SalesRepListRepository.SelectSingleOf<Branch>(SalesRepListsSelector.GetBranch(), SalesRepListsPredicate.BranchNameIs(branchname));
            }
        }


        /// <summary>
        ///  Gets All SalesRep List
        /// </summary>
        /// <returns></returns>
        public IList<Branch> GetAllSalesReplist()
        {
            using (var ts = DataManager.CreateNoLockTransaction())
            {
                return SalesRepListRepository.SelectAllOf<Branch>(SalesRepListsSelector.GetBranch(), SalesRepListsPredicate.IsRepAllocated());
            }
        }

        public IList<Branch> GetSalesRepbyName(string salesrepname)
        {
            using (var ts = DataManager.CreateNoLockTransaction())
            {
                // Both predicates apply, so only rows that pass IsRepAllocated and match the name
                // are returned.
                return SalesRepListRepository.SelectAllOf<Branch>(SalesRepListsSelector.GetBranch(), SalesRepListsPredicate.IsRepAllocated(),SalesRepListsPredicate.IsName(salesrepname));
            }
        }

        /// <summary>
        ///  Gets the branch info by dealer code
        /// </summary>
        /// <returns></returns>
        public Branch GetBranchInfoByDealerCode(string dealdercode)
        {
            using (var ts = DataManager.CreateNoLockTransaction())
            {
                return SalesRepListRepository.SelectFirstOf<Branch>(SalesRepListsSelector.GetBranch(), SalesRepListsPredicate.SalesRepOfDealderCode(dealdercode));
            }
        }

        public IList<string> GetBranchNamesByAccountingGroupName(string name)
        {
            // Rejects a null or empty name with ArgumentException before any transaction is
            // opened.
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");
            using (var ts = DataManager.CreateNoLockTransaction())
            {
                return SalesRepListRepository.SelectAllOf<string>(SalesRepListsSelector.GetBranchName(), SalesRepListsPredicate.AccountingGroupNameIs(name));
            }
        }

        public IList<string> GetBranchCodesByAccountingGroupName(string name)
        {
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");
            using (var ts = DataManager.CreateNoLockTransaction())
            {
                return SalesRepListRepository.SelectAllOf<string>(SalesRepListsSelector.GetBranchCode(), SalesRepListsPredicate.AccountingGroupNameIs(name));
            }
        }


        /// <summary>
        /// Gets the type of the profile.
        /// </summary>
        /// <param name="branchName">Name of the branch.</param>
        /// <returns></returns>
        public string GetBranchProfileName(string branchName)
        {
            branchName.ThrowIfNullOrEmpty<ArgumentException>("branchName is null or empty");
            using (var ts = DataManager.CreateNoLockTransaction())
            {
                // Matches on both IsBranch and the name; when nothing matches the caller gets an
                // empty string rather than null.
                var sr = SalesRepListRepository.SelectSingle(SalesRepListsPredicate.IsBranch(), SalesRepListsPredicate.BranchNameIs(branchName));
                if (sr == null)
                {
                    return string.Empty;
                }

                return sr.BranchProfile.BranchProfileType;
            }
        }

        /// <summary>
        /// Determines whether [is valid branch name] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        ///   <c>true</c> if [is valid branch name] [the specified name]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValidBranchName(string name)
        {
            name.ThrowIfNullOrEmpty<ArgumentException>("name is null or empty");
            using (var ts = DataManager.CreateNoLockTransaction())
            {
                // Only the name predicate is applied here, so any SalesRepList row with that
                // branch name makes the result true.
                return SalesRepListRepository.Count(SalesRepListsPredicate.BranchNameIs(name)) > 0;
            }
        }

        /// <summary>
        /// Gathers the branch of every invoice plus the branch of every payment on every invoice
        /// into one list, then fills them all in one pass of the overload below; an invoice with
        /// three payments contributes four entries.
        /// </summary>
        public void LoadBranch(IList<Invoice> invoices)
        {
            List<Branch> invoiceBranches = new List<Branch>();

            var invoicePaymentBranches = invoices.Select<Invoice, Branch>(InvoiceFunc.GetBranch).ToList();
            invoiceBranches.AddRange(invoicePaymentBranches);

            var cashBranches = invoices.SelectMany<Invoice, InvoicePayment>(InvoiceFunc.GetPayments)
                                       .Select(InvoicePaymentFunc.GetBranch())
                                       .ToList();
            invoiceBranches.AddRange(cashBranches);

            LoadBranch(invoiceBranches);

        }
        public void LoadBranch(IList<Branch> branches)
        {
            // Null or empty input returns before GetAll, so no query is run.
            if (branches == null || branches.Count <= 0) return;

            // All stored branches are read once and compared in memory against every input branch.
            IList<Branch> currentBranches = GetAll();
            
            for (int i = 0, ii = branches.Count; i < ii; i++)
            {
                Branch b = branches[i];
                for (int j = 0, jj = currentBranches.Count; j < jj; j++)
                {
                    Branch cb = currentBranches[j];
                    // Matching on Code or Name with no break means every stored branch that
                    // matches is loaded in turn and the last one wins; because Load replaces
                    // b.Code and b.Name, later comparisons use the loaded values. Example: b has
                    // Code A and Name Z, stored list is [Code A Name N1, Code B Name N1]; the
                    // first match sets b's name to N1, so the second also matches and b ends with
                    // Code B.
                    if (b.Code == cb.Code ||
                        b.Name == cb.Name)
                    {
                        b.Load(cb);
                    }
                }
            }
        }
    }
}
