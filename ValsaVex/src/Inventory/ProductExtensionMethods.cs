/*
 * Adds Product helpers: an Epay-integration check by product code, and a join that attaches
 * categories to products.
 */
namespace ValsaVex.Inventory
{
	using System.Collections.Generic;
	using System.Linq;
	using System;

	public static class ProductExtensionMethods
	{
		/// <summary>
		/// A null or empty Code throws ArgumentNullException before a new ProductManager is created
		/// to answer the check.
		/// </summary>
		public static bool IsEpayIntegrated(this Product product)
		{
			if (String.IsNullOrEmpty(product.Code)) {
				throw new ArgumentNullException("product.code");
			}

			ProductManager productManager = new ProductManager ();
			return productManager.IsEpayIntegrated (product.Code);
		}

		/// <summary>
		/// Inner join on category name, GST and master name, compared by value through
		/// anonymous-type keys. With no categories the same input list is returned. Otherwise,
		/// products with no match are dropped. A product matching two categories appears twice, and
		/// both entries are the same object, holding the later category.
		/// </summary>
		public static List<Product> Merge (this List<Product> products, List<ProductCategory> categories)
		{
			if (categories == null || categories.Count == 0) {
				return products;
			}

			return products
				.Join (
					categories, 
					product => new { product.CategoryName, product.Gst, product.MasterCategoryName },
					category => new { CategoryName = category.Name, category.Gst, MasterCategoryName = category.MasterName }, 
					(product, category) => {
						product.Category = category;
						return product;
					}).
				ToList ();
		}
	}
}
