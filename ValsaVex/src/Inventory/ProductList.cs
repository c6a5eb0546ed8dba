/*
 * Looks up products in the AccTypeList table by barcode or by name, and attaches them to invoice
 * lines. LoadProduct narrows invoice details to product-sale lines and fetches the products named
 * on them through GetByNames in batches. It then sets each line's Item to a ProductStock that
 * wraps the chosen product together with the line's extract status. Queries run inside DataManager
 * no-lock transactions, through a repository created lazily on Context.
 */
namespace ValsaVex.Inventory
{
    using System;
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.Linq;
    using Db;
    using ValsaVex.Inventory.Data;
    using ValsaVex.Sales;

    public class ProductList
	{
        /// <summary>
        /// A blank or whitespace-only barcode returns null without a query, while a null barcode
        /// throws from Trim. The untrimmed barcode is what goes to the query.
        /// </summary>
        public Product GetByBarcode(string barcode)
        {
            Product product = null;
            if (barcode.Trim().Length == 0)
                return product;

            using (DataManager.CreateNoLockTransaction())
            {
                product = AccTypeListRepository.SelectSingleOf<Product>(AccTypeList.GetProduct(), AccTypeList.CodeIs(barcode));
                return product;
            }
        }

        /// <exception cref="ArgumentNullException">names is null.</exception>  
        public IList<Product> GetByNames(IEnumerable<string> names)
        {
            List<Product> products = new List<Product>();

            // The sequence is enumerated here and again for every Skip, so a lazily built names
            // sequence is evaluated more than once. A null sequence throws here from Count.
            int namesCount = names.Count();

            if (namesCount <= 0)
                return products;

            using (DataManager.CreateNoLockTransaction())
            {
                // Names are sent in batches of 2098, one query each, all within one transaction.
                // For example, 5000 names give splitCount 3 and batches of 2098, 2098 and 804.
                int splitCount = namesCount / 2098 + 1;
                for (int i = 0; i < splitCount; i++)
                {
                    int skipFrom = i * 2098;
                    if (skipFrom > namesCount)
                        break;

                    List<string> splitNames = names.Skip(skipFrom).Take(2098).ToList();

                    IList<Product> tmpProducts = AccTypeListRepository.SelectAllOf<Product>(AccTypeList.GetProduct(), AccTypeList.NamesAre(splitNames));

                    products.AddRange(tmpProducts);
                }

                return products;
            }
        }

        /// <summary>
        /// invoices is not null-checked here. Its details are flattened and passed to the shared
        /// matching logic.
        /// </summary>
        public void LoadProduct(IList<Invoice> invoices)
        {
            IList<InvoiceDetail> details = invoices.SelectMany(d => d.Details).ToList();

            LoadProduct(details);
        }

        public void LoadProduct(IList<InvoiceDetail> invoiceDetails)
        {
            List<InvoiceDetail> productDetails = invoiceDetails.Where(InvoiceDetailFunc.IsProductSale).ToList();

            // Only distinct names go to the database; matching against each line is then done in
            // memory.
            List<string> productNames = productDetails.Select(InvoiceDetailFunc.GetProductName).Distinct().ToList();

            if (productNames.IsNullOrEmpty())
                return;

            IList<Product> products = GetByNames(productNames);

            foreach (InvoiceDetail invoiceDetail in productDetails)
            {
                string name = InvoiceDetailFunc.GetProductName(invoiceDetail);

                if (string.IsNullOrWhiteSpace(name))
                    continue;

                // Name and code are trimmed and lower-cased, so the in-memory comparison ignores
                // case and surrounding spaces.
                name = name.TrimAndLower();
                string code = InvoiceDetailFunc.GetProductCode(invoiceDetail);
                code = code.TrimAndLower();
                ExtractStatus status = InvoiceDetailFunc.GetProductExtractStatus(invoiceDetail);

                // First choice is a non-serialised product matching both name and code. When
                // several match, the first one returned is taken.
                List<Product> prods = products.Where(d => !d.IsSerialised
                                                        && d.Name.TrimAndLower() == name
                                                        && d.Code.TrimAndLower() == code).ToList();
                if (prods.Count > 0)
                {
                    var prod = prods[0];
                    invoiceDetail.Item = new ProductStock()
                    {
                        Product = prod,
                        ExtractStatus = status
                    };
                    continue;
                }

                // Fallback is a serialised product matching the name alone, with the code ignored.
                // A line matching neither keeps its existing Item.
                List<Product> serialisedProducts = products.Where(d => d.IsSerialised
                                                                        && d.Name.TrimAndLower() == name).ToList();
                if (serialisedProducts.Count > 0)
                {
                    var serialisedProduct = serialisedProducts[0];
                    invoiceDetail.Item = new ProductStock()
                    {
                        Product = serialisedProduct,
                        ExtractStatus = status
                    };
                }

            }
        }

        #region Properties

        /// <summary>
        /// Created through DbFactory on first read unless assigned. AccTypeListRepository keeps
        /// whichever context it was first built with.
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

        #endregion

        #region Fields

        private DataContext _context;
        private DbRepository<AccTypeList> _accTypeListRepository;

        #endregion
    }
}
