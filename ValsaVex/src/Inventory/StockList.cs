/*
 * Queries the Stocks table for stock items by serial number, IMEI, supplier, branch or phone name.
 * Each method opens a DataManager no-lock transaction and runs its predicates through a repository
 * built lazily on the client context. Apart from FindPhoneByName, each list method converts rows
 * with Stock.Parse into PhoneStock or ProductStock objects. Empty results come back as empty
 * lists, and missing names as null.
 */
namespace ValsaVex.Inventory
{
    using System;
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.Linq;
    using ValsaVex.Db;
    using ValsaVex.Inventory.Data;

    public class StockList : BusinessManager
    {
        #region Public

        /// <summary>
        /// Each instance starts with its own fresh client context.
        /// </summary>
        public StockList()
        {
            clientContext = DbFactory.Instance.CreateClientDataContext();
        }

        /// <summary>
        /// Switches both the base manager and this class to the given context. The repository keeps
        /// whatever context it was built on, so this only affects queries when called before the
        /// first one.
        /// </summary>
        public override void ShareClientContext(CpContext clientContext)
        {
            base.ShareClientContext(clientContext);
            this.clientContext = clientContext;
        }

        /// <exception cref="ArgumentException">number is null or empty.</exception>  
        public IList<Stock> FindBySerialNo(string number)
        {
            // A null or empty number throws ArgumentException before any query runs.
            number.ThrowIfNullOrEmpty<ArgumentException>("number is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                // Not limited to phones, so the result may mix PhoneStock and ProductStock
                // objects.
                IList<Stocks> stocks = StockRepository.SelectAll(StocksPredicate.SerialNoIs(number));
                if (stocks == null || stocks.Count <= 0)
                    return new List<Stock>();

                return stocks.Select(d => Stock.Parse(d)).ToList();
            }
        }

        /// <exception cref="ArgumentException">number is null or empty.</exception>  
        public string GetPhoneNameBySerialNo(string number)
        {
            number.ThrowIfNullOrEmpty<ArgumentException>("number is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                // Matches phone rows by serial number. A missing or empty name gives null; any
                // other name is returned trimmed.
                string name = StockRepository.SelectSingleOf<string>(StocksSelector.GetName(), StocksPredicate.PhoneSerialNoIs(number));
                if (String.IsNullOrEmpty(name))
                    return null;

                return name.Trim();
            }
        }


        public IList<Stock> FindPhoneByIMEI(string imeinumber)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                // The argument is not checked here, unlike the serial-number lookups. The IMEI
                // predicate is combined with the phone filter into one query.
                List<Stocks> stocks = StockRepository.AsQueryable().Where(StocksPredicate.IsPhone()).Where(StocksPredicate.PhoneSerialNoIs(imeinumber)).ToList();
                if (stocks == null || stocks.Count <= 0)
                    return new List<Stock>();

                return stocks.Select((u) => Stock.Parse(u)).ToList();
            }
        }

        /// <summary>
        /// Only phone rows of the supplier are returned; a phone row without an IMEI comes back as ProductStock.
        /// </summary>
        public IList<Stock> FindPhonesBySupplierName(string supppliername)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                List<Stocks> stocks = StockRepository.AsQueryable().Where(StocksPredicate.SupplierNameIs(supppliername)).Where(StocksPredicate.IsPhone()).ToList();

                if (stocks == null || stocks.Count <= 0)
                    return new List<Stock>();

                return stocks.Select((h) => Stock.Parse(h)).ToList();
            }
        }

        /// <summary>
        /// Adds a branch filter to the supplier and phone filters, all applied within the same
        /// query.
        /// </summary>
        public IList<Stock> FindPhonesBySupplierNameandBranchname(string supppliername, string branchname)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                List<Stocks> stocks = StockRepository.AsQueryable()
                    .Where(StocksPredicate.SupplierNameIs(supppliername))
                    .Where(StocksPredicate.IsPhone())
                    .Where(StocksPredicate.BranchNameIs(branchname)).ToList();

                if (stocks == null || stocks.Count <= 0)
                    return new List<Stock>();

                return stocks.Select((h) => Stock.Parse(h)).ToList();
            }
        }

        /// <summary>
        /// The phone-name, phone and branch filters are combined into one query before the rows are
        /// parsed.
        /// </summary>
        public IList<Stock> FindPhoneByNameAndBranchname(string phonename, string branchname)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                List<Stocks> stocks = StockRepository.AsQueryable().Where(StocksPredicate.PhoneNameContainIs(phonename)).Where(StocksPredicate.IsPhone()).Where(StocksPredicate.BranchNameIs(branchname)).ToList();

                if (stocks == null || stocks.Count <= 0)
                    return new List<Stock>();

                return stocks.Select((h) => Stock.Parse(h)).ToList();
            }
        }

        /// <summary>
        /// Returns the raw Stocks rows rather than parsed Stock objects, so callers see every
        /// column.
        /// </summary>
        public IList<Stocks> FindPhoneByName(string phonename)
        {
            using (DataManager.CreateNoLockTransaction())
            {

                List<Stocks> stocks = StockRepository.AsQueryable().Where(StocksPredicate.PhoneNameContainIs(phonename)).Where(StocksPredicate.IsPhone()).ToList();

                if (stocks == null || stocks.Count <= 0)
                    return new List<Stocks>();

                return stocks;
            }
        }


        public string GetPhoneNameBySerialNoAndBranch(string number, string branch)
        {
            number.ThrowIfNullOrEmpty<ArgumentException>("number is null or empty");
            branch.ThrowIfNullOrEmpty<ArgumentException>("branch is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                // SingleOrDefault throws InvalidOperationException when more than one row matches
                // both serial and branch. When no row matches it gives null, which is returned as
                // null.
                string name = StockRepository.AsQueryable().Where(StocksPredicate.PhoneSerialNoIs(number))
                    .Where(StocksPredicate.BranchNameIs(branch)).Select(StocksSelector.GetName()).SingleOrDefault();

                if (String.IsNullOrEmpty(name))
                    return null;

                return name.Trim();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Built on first use from whichever clientContext is current at that moment.
        /// </summary>
        private DbRepository<Stocks> StockRepository
        {
            get { return _stockRepository ?? (_stockRepository = new DbRepository<Stocks>(clientContext)); }
        }
        #endregion

        #region Fields
        private DataContext clientContext;
        private DbRepository<Stocks> _stockRepository = null;
        #endregion
    }
}
