using System.Collections.Generic;

namespace ValsaVex.Sales.Entity
{
    /// <summary>
    /// Combo data attached to a sale line, with the items that make up the combo.
    /// </summary>
    public class SalesComboInformation
    {
        /// <summary>
        /// Sets strings to empty and numbers to zero so a new instance has no null strings and an
        /// empty item list. Code is left at its default of 0. InvoiceNumber is text here, matching
        /// the text column used for stored combo items.
        /// </summary>
        public SalesComboInformation()
        {
            InvoiceNumber = string.Empty;
            SaleDetailsCode = 0;
            ParentBarCode = string.Empty;
            ItemBarCode = string.Empty;
            RetailPrice = 0.0m;
            SegmentCode = 0;
            TaxAmount = 0M;
            ComboItemList = new List<SalesComboItems>();
        }

        /// <summary>
        /// Primary Key
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// INvoice Number
        /// </summary>
        public string InvoiceNumber { get; set; }
        /// <summary>
        /// Combo Unique Identifier
        /// </summary>
        public int SaleDetailsCode { get; set; }
        /// <summary>
        /// Combo BarCode
        /// </summary>
        public string ParentBarCode { get; set; }
        /// <summary>
        /// Item BarCode
        /// </summary>
        public string ItemBarCode { get; set; }
        /// <summary>
        /// Combo Sales Price
        /// </summary>
        public decimal RetailPrice { get; set; }
        /// <summary>
        /// Combo Segment Code
        /// </summary>
        public int SegmentCode { get; set; }
        /// <summary>
        /// TCalculated Tax amount
        /// </summary>
        public decimal TaxAmount { get; set; }
        /// <summary>
        /// Combo Item List from the selected invoice
        /// </summary>
        public IList<SalesComboItems> ComboItemList { get; set; }
    }
    /// <summary>
    /// Sales Combo Items
    /// </summary>
    public class SalesComboItems
    {
        /// <summary>
        /// PK
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// Item Name in the Combo items
        /// </summary>
        public string ComboShortName { get; set; }
        /// <summary>
        /// Related Category of the product
        /// </summary>
        public string CategoryName { get; set; }
        /// <summary>
        /// Segment code of the product
        /// </summary>
        public int SegmentationCode { get; set; }
    }
}
