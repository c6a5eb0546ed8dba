/*
 * Loads product categories from the RefProductGroup table and attaches them to products.
 * LoadCategory accepts invoices, invoice details or products, and narrows each to the products on
 * product-sale lines. It then fetches every category those products name in one query and gives
 * each product the matching row. Queries run inside DataManager no-lock transactions, through a
 * repository built lazily on Context.
 */
namespace ValsaVex.Inventory
{
    using System;
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.Linq;
    using Db;
    using Sales;
    using ValsaVex.Inventory.Data;

    public class ProductCategoryList
	{
		#region Properties
		/// <summary>
		/// Created through DbFactory on first read unless a context has already been assigned.
		/// Assign it before RefProductGroupRepository is first used, because the repository keeps
		/// the context it was built with.
		/// </summary>
		internal DataContext Context
		{
			get { return _context ?? (_context = DbFactory.Instance.CreateClientDataContext ()); }
			set { _context = value; }
		}

		private DbRepository<RefProductGroup> RefProductGroupRepository
		{
			get { return _refProductGroupRepository ?? (_refProductGroupRepository = new DbRepository<RefProductGroup> (Context)); }

		}

		#endregion

		#region Public

		/// <summary>
		/// toggle is handed to RefProductGroupPredicate.IsBundle as the filter value and defaults
		/// to true. Rows are projected into ProductCategory objects.
		/// </summary>
		public IList<ProductCategory> GetAllBundleCategories(bool toggle = true)
		{
			using(DataManager.CreateNoLockTransaction())
			{
				return RefProductGroupRepository.SelectAllOf<ProductCategory>
					(RefProductGroup.GetProductCategory(), 
					RefProductGroupPredicate.IsBundle(toggle));
			}
		}

		/// <exception cref="ArgumentNullException">names is null.</exception>  
		public IList<ProductCategory> GetByNames(IEnumerable<string> names)
		{
			// A null sequence throws. An empty one returns an empty list without touching the
			// database.
			names.ThrowIfNull<ArgumentNullException>("names");

			if (names.IsNullOrEmpty())
			{
				return new List<ProductCategory>();
			}

			using (DataManager.CreateNoLockTransaction())
			{
				return RefProductGroupRepository.SelectAllOf<ProductCategory>(RefProductGroup.GetProductCategory(), RefProductGroup.NamesAre(names));
			}
		}

		public void LoadCategory(IList<Invoice> invoices)
		{
			if (invoices == null || invoices.Count == 0)
			{
				return;
			}
			// Flattens every invoice's detail lines, so the details overload does all of the
			// filtering.
			IList<InvoiceDetail> details = invoices.SelectMany(d => d.Details).ToList();
			LoadCategory(details);
		}

		public void LoadCategory(IList<InvoiceDetail> details)
		{
			if (details == null || details.Count == 0)
			{
				return;
			}
			// Only product-sale lines contribute a product whose category is looked up.
			IList<Product> products = details.Where(InvoiceDetailFunc.IsProductSale).Select(InvoiceDetailFunc.GetProduct).ToList();

			LoadCategory(products);
		}

		public void LoadCategory(IList<Product> products)
		{
			if (products.IsNullOrEmpty())
			{
				return;
			}

			// Distinct names avoid asking for the same category twice.
			List<string> categoryNames = products.Select(d => d.CategoryName).Distinct().ToList();
			if (categoryNames.IsNullOrEmpty()) 
			{ 
				return; 
			}

			IList<ProductCategory> categories = GetByNames(categoryNames);
			if (categories.IsNullOrEmpty())
			{
				return;
			}

			// The name-keyed dictionary below needs unique names, so any duplicates are reported
			// together first. For fetched names A, A, B the message lists only A.
			var duplicates = categories.GroupBy(d => d.Name).Select(d => new { Name = d.Key, Count = d.Count() }).Where(d => d.Count > 1);

			if (duplicates.Count() > 0)
			{
				string duplicateNames = string.Join(",", duplicates.Select(d => d.Name).ToList());
				throw new CpException(string.Format("Duplicate product category name(s) found: {0}.", duplicateNames));
			}

			// Lookup uses the default string comparer, so a product's category name must match a
			// fetched name exactly, including case and spacing.
			var categoriesDictionary = categories.ToDictionary(d => d.Name, d => d);

			int count = products.Count;
			for (int i = 0; i < count; i++)
			{
				Product product = products[i];
				ProductCategory productCategory = product.Category;

				// Products with no category, or with a blank category name, keep their current
				// Category.
				if (productCategory == null || string.IsNullOrWhiteSpace(productCategory.Name))
				{
					continue;
				}

				string productCategoryName = productCategory.Name;

				if (categoriesDictionary.ContainsKey(productCategoryName))
				{
					RetainProductAccountRefIfCategoryHasNoAccountRef(product, categoriesDictionary[productCategoryName]);
				}
			}
		}

		/// <summary>
		/// Gives the product the fetched category. When that category has a blank AccountReference,
		/// the product gets a clone instead. The clone carries the product's previous
		/// AccountReference, and the fetched object itself, which other products with the same name
		/// also receive, is not written to.
		/// </summary>
		private void RetainProductAccountRefIfCategoryHasNoAccountRef(Product product, ProductCategory category)
		{
			product.ThrowIfNull<ArgumentNullException>("product");

			if (category == null)
			{
				return;
			}

			if (string.IsNullOrWhiteSpace(category.AccountReference))
			{
				ProductCategory clonedCategory = (ProductCategory) category.Clone();
				clonedCategory.AccountReference = product.Category.AccountReference;
				category = clonedCategory;
			}

			product.Category = category;
		}
		#endregion

		#region Fields

		private DataContext _context;
        private DbRepository<RefProductGroup> _refProductGroupRepository;
		#endregion		
	}
}
