/*
 * Looks up products linked as bundles. A Bundle row links a bundle's AccTypeList row
 * (BundleAccTypeListId) to a member AccTypeList row (AccTypeListId). GetAllByProducts follows that
 * link upward from members to the bundles that contain them, and GetBundleProductsById follows it
 * downward from one bundle to its members. Search merges a category-based query with a bundle-flag
 * query. All three read through repositories that share one lazily created DataContext, and they
 * materialise their results inside a no-lock transaction scope.
 */
using System;
using System.Data.Linq;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValsaVex.Db;
using ValsaVex.Inventory.Data;

namespace ValsaVex.Inventory
{
    public class BundleProductList
    {
        #region Fields

        private DataContext _context;
        private DbRepository<AccTypeList> _accTypeListRepository;
        private DbRepository<Bundle> _bundleRepository;

        #endregion

        #region Properties

        /// <summary>
        /// Created from DbFactory on first read unless assigned earlier. Assign it before either
        /// repository is first used, because each repository captures whichever context exists at
        /// that moment and is not rebuilt when this property is set later.
        /// </summary>
        internal DataContext Context
        {
            get { return _context ?? (_context = DbFactory.Instance.CreateClientDataContext()); }
            set { _context = value; }
        }

        private DbRepository<AccTypeList> AccTypeListRepository
        {
            get { return _accTypeListRepository ?? (_accTypeListRepository = new DbRepository<AccTypeList>(Context)); }
        }

        private DbRepository<Bundle> BundleRepository
        {
            get { return _bundleRepository ?? (_bundleRepository = new DbRepository<Bundle>(Context)); }
        }

        #endregion

        public List<Product> GetAllByProducts(IEnumerable<Product> products)
        {
            products.ThrowIfNull<ArgumentNullException>("products");

            // Only products whose EntityName equals the AccTypeList type name, ignoring case,
            // contribute ids. Other entity kinds are dropped, so an input with none of them gives
            // an empty result.
            var accTypeListIds = products.Where(d =>
                         d.EntityName.ToLower() ==
                         typeof(AccTypeList).Name.ToLower())
                         .Select(d => d.Id).ToList();

            using (DataManager.CreateNoLockTransaction())
            {
                // Joining on BundleAccTypeListId makes p the bundle itself, filtered by member id.
                // A bundle that contains two of the given products is returned twice, since
                // nothing removes duplicates.
                var bundles = from b in BundleRepository.AsQueryable()
                              join p in AccTypeListRepository.AsQueryable()
                                  on b.BundleAccTypeListId
                               equals p.Id
                              where accTypeListIds.Contains(b.AccTypeListId)
                              select new { b, p };

                // ToList runs the query before the using block disposes the no-lock scope.
                // Returning the deferred query instead would execute it outside that scope.
                return (from g in bundles
                        select g.p).Select(AccTypeList.GetProduct()).ToList();
            }
        }

        public IList<Product> GetBundleProductsById(int id)
        {
            using (DataManager.CreateNoLockTransaction())
            {

                // The join key is the reverse of GetAllByProducts. Joining on AccTypeListId makes
                // p the member product, and filtering on BundleAccTypeListId picks the bundle
                // whose members are listed.
                var bundles = from b in BundleRepository.AsQueryable()
                              join p in AccTypeListRepository.AsQueryable()
                                  on b.AccTypeListId
                               equals p.Id
                               where b.BundleAccTypeListId == id
                              select new { b, p };

                return (from g in bundles
                        select g.p).Select(AccTypeList.GetProduct()).ToList();
            }
        }

        /// <summary>
        /// Search for all bundles within text.
        /// </summary>
        public IList<Product> Search(string text, string manufacturerName = "")
        {
            var manager = new ProductCategoryList
            {
                Context = AccTypeListRepository.DataContext
            };


            // Loaded before the no-lock scope opens. The category manager was given this
            // repository's DataContext, so both read through the same context.
            IList<ProductCategory> bundleCats = manager.GetAllBundleCategories(true);

            using (DataManager.CreateNoLockTransaction())
            {
                var cats =
                    bundleCats.Select(cat => cat.Name).Distinct().ToList();

                IList<Product> xitems = AccTypeListRepository.SelectAllOf<Product>(
                        AccTypeList.GetProduct(),
                        AccTypeList.UnderCategories(cats),
                        AccTypeList.Matches(text, manufacturerName));

                var ids = xitems.Select(d => d.Id).ToList();

                // The second pass picks products flagged as bundles that the category pass missed.
                // Excluding the ids already in xitems keeps any product from appearing twice in
                // the merged list.
                IList<Product> items = AccTypeListRepository.SelectAllOf<Product>(
                        AccTypeList.GetProduct(),
                        AccTypeListPredicate.IsBundle(true),
                        AccTypeListPredicate.IdsAreNot(ids),
                        AccTypeList.Matches(text, manufacturerName));

                if (items != null && items.Count > 0)
                {
                    xitems = xitems.Concat(items).ToList();
                }

                // Results from both passes are sorted together, by manufacturer name and then by
                // product name.
                return xitems.OrderBy(d => d.ManufacturerName).ThenBy(d => d.Name).ToList();
            }

        }
    }
}
