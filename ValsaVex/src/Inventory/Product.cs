/*
 * Holds one sellable product as read from an AccTypeList row: its category, prices, codes and
 * point-of-sale button settings. Parse copies the row's columns into a new Product through the
 * property setters, so the category name and master name land on the Category object that the
 * constructor creates. IsBundle and IsSpeedButton return the product's own stored flags only while
 * IsOverridingCategory is true. Otherwise they read the category's flags, so Category must be set
 * before either is read.
 */
namespace ValsaVex.Inventory
{
    using ValsaVex.Inventory.Data;
    using ValsaVex.Ui;

    [System.Serializable]
    public class Product : IUnique<int>
    {
        #region Constructor
        /// <summary>
        /// Starts every product with an empty category, so CategoryName and MasterCategoryName can
        /// be set straight after construction, as Parse does.
        /// </summary>
        public Product()
        {
            Category = new ProductCategory();
        }

        public Product(string name) : this()
        {
            Name = name;
        }
        #endregion

        #region Properties
        public Colour ButtonColour { get; set; }

        /// <summary>
        /// The getter gives the Colour member's name, or null when ButtonColour matches no named
        /// member. The setter converts the text back through ToColour.
        /// </summary>
        public string ButtonColourText
        {
            get { return System.Enum.GetName(typeof(Colour), ButtonColour); }
            set { ButtonColour = value.ToColour(); }
        }

        public ProductCategory Category { get; set; }
        /// <summary>
        /// Reads as an empty string when there is no category. Setting a name on a null Category
        /// first creates one, so the setter works even when Category has been cleared.
        /// </summary>
        public string CategoryName
        {
            get
            {
                if (Category == null)
                {
                    return string.Empty;
                }
                return Category.Name;
            }
            set
            {
                if (Category == null)
                {
                    Category = new ProductCategory();
                }

                Category.Name = value;
            }
        }
        public string Code { get; set; }
        public System.DateTime? CreateDate { get; set; }
        public string Description { get; set; }
        public string EntityName { get; set; }
        public decimal Gst { get; set; }
        public int Id { get; set; }

        /// <summary>
        /// Used only while IsOverridingCategory is true. The setter always stores here, whatever
        /// the override flag holds.
        /// </summary>
        private bool isBundle;
        public bool IsBundle
        {
            get
            {
                if (IsOverridingCategory)
                {
                    return isBundle;
                }

                // With no override the category is the source of the flag, so a null Category is
                // rejected through ThrowIfNull before Category.IsBundle is read.
                Category.ThrowIfNull<CpInvalidOperationException>("Category reference not set to an instance");

                return Category.IsBundle;
            }
            set { isBundle = value; }
        }

        public bool IsOverridingCategory { get; set; }

        public bool IsSerialised { get; set; }

        private bool isSpeedButton;
        public bool IsSpeedButton
        {
            get
            {
                if (IsOverridingCategory)
                {
                    return isSpeedButton;
                }

                // The same rule as IsBundle: with no override the flag comes from the category,
                // which must not be null.
                Category.ThrowIfNull<CpInvalidOperationException>("Category reference not set to an instance");

                return Category.IsSpeedButton;
            }
            set { isSpeedButton = value; }
        }
        public string ManufacturerName { get; set; }
        public string Name { get; set; }
        public decimal SalePrice { get; set; }
        public decimal PurchasePrice { get; set; }
        /// <summary>
        /// Reads and writes through Category with no null check, so it relies on Category being
        /// set, as both constructors do.
        /// </summary>
        public string MasterCategoryName { get { return Category.MasterName; } set { Category.MasterName = value; } }
        public string Subcategory1Name { get; set; }
        public string Subcategory2Name { get; set; }
        public string Subcategory3Name { get; set; }
        public string SupplierCode { get; set; }
        #endregion

        /// <summary>
        /// Maps an AccTypeList row field by field. Type becomes Name and AccBarcode becomes Code.
        /// ProdGroupId becomes the category name and Cat0 its master name, and Cat2 to Cat4 fill
        /// the three subcategory names. EntityName records the row's runtime type name. The
        /// IsBundle and IsSpeedButton setters only store values, so their order relative to
        /// IsOverridingCategory makes no difference here.
        /// </summary>
        public static Product Parse(AccTypeList data)
        {
            Product product = new Product
            {
                Id = data.Id,
                Code = data.AccBarcode,
                Name = data.Type,
                Description = data.Description,
                MasterCategoryName = data.Cat0,
                CategoryName = data.ProdGroupId,
                Gst = data.Gst,
                SalePrice = data.AccSalePrice,
                PurchasePrice = data.AccPurchPrice,
                CreateDate = data.DateCreated,
                ManufacturerName = data.Manufacturer,
                SupplierCode = data.SupProdCode,
                IsSerialised = data.Serial,
                IsOverridingCategory = data.OverrideRefProductGroup,
                IsSpeedButton = data.IsSpeedButton,
                ButtonColourText = data.ButtonColour,
                IsBundle = data.IsBundle,
                Subcategory1Name = data.Cat2,
                Subcategory2Name = data.Cat3,
                Subcategory3Name = data.Cat4,
                EntityName = data.GetType().Name
            };

            return product;
        }
    }
}
