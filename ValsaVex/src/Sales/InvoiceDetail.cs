/*
 * Holds one invoice line: its prices, quantity, tax rates and an untyped Item. ExTaxUnitPrice,
 * ExTaxPurchasePrice and TaxAmount are each backed by a nullable override. Until a value is set,
 * the getter computes it from the matching price and percentage through Calculator. Name is not
 * stored on the line itself: it reads and writes through Item, which it treats as a ProductStock.
 */
namespace ValsaVex.Sales
{
    using System;

    using ValsaVex.Inventory;
    using ValsaVex.Maintenance;

    [Serializable]
    public class InvoiceDetail
    {
        /// <summary>
        /// A null value means no override has been set, so ExTaxUnitPrice falls back to a computed
        /// value; the same holds for the two fields below.
        /// </summary>
        private decimal? exTaxUnitPrice;

        private decimal? exTaxPurchasePrice;

        private decimal? taxAmount;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvoiceDetail"/> class.
        /// </summary>
        public InvoiceDetail()
        {
            // A line defaults to a quantity of one; the full constructor replaces it with its own
            // quantity argument.
            this.Quantity = 1;
            this.Data = new EntityData();
        }

        /// <summary>
        /// Chains to the default constructor first, so Data exists before any property is set.
        /// Assigning Name here builds a ProductStock and Product in Item. The tax amount is pinned
        /// only when one is passed; otherwise TaxAmount stays computed from UnitPrice and
        /// TaxPercentage.
        /// </summary>
        public InvoiceDetail(string name, decimal unitPrice, int quantity = 1, decimal taxPercentage = 0, int id = 0, decimal purchasePrice = 0, decimal? taxAmount = null):this()
        {
            this.Id = id;
            this.Name = name;
            this.Quantity = quantity;
            this.UnitPrice = unitPrice;
            this.PurchasePrice = purchasePrice;
            this.TaxPercentage = taxPercentage;
            if (taxAmount.HasValue)
            {
                this.TaxAmount = taxAmount.Value;
            }
        }


        public int Id { get; set; }

        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// Both accessors cast Item to ProductStock, so a line whose Item holds another type, such
        /// as a PhonePlanSale, throws InvalidCastException on either access.
        /// </summary>
        public string Name
        {
            get
            {
                if (this.Item == null || ((ProductStock)this.Item).Product == null)
                {
                    return null;
                }

                return ((ProductStock)this.Item).Product.Name;
            }

            set
            {
                // This new Product is used only when Item is null; otherwise it is replaced by the
                // existing product, or by a fresh one if the stock has none.
                var product = new Product();
                if (this.Item == null)
                {
                    this.Item = new ProductStock() { Product = product };
                }
                else
                {
                    product = ((ProductStock)this.Item).Product;
                    if (product == null)
                    {
                        product = new Product();
                        ((ProductStock)this.Item).Product = product;
                    }
                }

                product.Name = value;
            }
        }


        /// <summary>
        /// Holds either a ProductStock or a PhonePlanSale; InvoiceDetailFunc tells the two apart
        /// with type checks on this value.
        /// </summary>
        public object Item { get; set; }

        public decimal UnitPrice { get; set; }

        public decimal TaxPercentage { get; set; }

        public decimal ExTaxUnitPrice
        {
            get
            {
                // The computed value is worked out again on every read, so it follows later
                // changes to UnitPrice and TaxPercentage until the setter pins a fixed value.
                return this.exTaxUnitPrice.HasValue
                           ? this.exTaxUnitPrice.Value
                           : Calculator.CalculateExTaxAmount(this.UnitPrice, this.TaxPercentage);
            }

            set
            {
                this.exTaxUnitPrice = value;
            }
        }

        public int Quantity { get; set; }

        public decimal PurchasePrice { get; set; }

        public decimal PurchaseTaxPercentage { get; set; }

        public decimal ExTaxPurchasePrice
        {
            get
            {
                return this.exTaxPurchasePrice.HasValue
                           ? this.exTaxPurchasePrice.Value
                           : Calculator.CalculateExTaxAmount(this.PurchasePrice, this.PurchaseTaxPercentage);
            }

            set
            {
                this.exTaxPurchasePrice = value;
            }
        }

        public decimal TaxAmount
        {
            get
            {
                // As with the ex-tax prices, an unset override recomputes the value on each read.
                return this.taxAmount.HasValue
                           ? this.taxAmount.Value
                           : Calculator.CalculateTaxAmount(this.UnitPrice, this.TaxPercentage);
            }

            set
            {
                this.taxAmount = value;
            }
        }

        public string AccountReference { get; set; }

        public EntityData Data { get; set; }
    }
}
