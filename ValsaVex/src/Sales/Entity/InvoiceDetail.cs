namespace ValsaVex.Sales.Entity
{
    /// <summary>
    /// Line item of an invoice with product, price and quantity, plus gift card and electronic
    /// payment activation state. The first five properties only wrap private fields with no checks.
    /// The activation flags default to false until set.
    /// </summary>
    public class InvoiceDetail
    {
        #region private variables
        private int id;
        private string productCode;
        private string  productName;
        private int quantity;
        private decimal unitSalePrice;
        #endregion private variables

        #region Public Variables
        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public string ProductCode
        {
            set { productCode = value; }
            get { return productCode; }
        }

        public string ProductName
        {
            set { productName = value; }
            get { return productName; }
        }

        public decimal UnitSalePrice
        {
            set { unitSalePrice = value; }
            get { return unitSalePrice; }
        }

        public int Quantity
        {
            set { quantity = value; }
            get { return quantity; }
        }

        public string EpayPan { get; set; }
        public string EpayProductID { get; set; }

        /// <summary>
        /// Sales Invoice number
        /// </summary>
        public int InvoiceNumber { get; set; }

        /// <summary>
        /// Sales Take place on
        /// </summary>
        public string SaleLocation { get; set; }

        /// <summary>
        /// Sales Take place by
        /// </summary>
        public string SaleRep { get; set; }

        /// <summary>
        /// Branch code for sale
        /// </summary>
        public string BranchCode { get; set; }

        /// <summary>
        /// To identify whether epay is activated or not
        /// </summary>
        public bool EpayActived { get; set; }

        /// <summary>
        /// Gift card number
        /// </summary>
        public string GiftCardNo { get; set; }

        /// <summary>
        /// To identify whether it is activated or not
        /// </summary>
        public bool GiftCardActivated { get; set; }

        /// <summary>
        /// Response of the POS post
        /// </summary>
        public string GiftCardResponse { get; set; }
        #endregion Public Variables

    }
}
