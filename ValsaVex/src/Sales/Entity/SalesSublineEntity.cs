/*
 * Holds one sub-line of a sale detail: its product barcode, name and group, price and GST, status
 * and type as strings, and audit fields.
 */
using System;

namespace ValsaVex.Sales.Entity
{
    public class SalesSublineEntity
    {
        public int Code { get; set; }
                /// <summary>
                /// SaleDetailCode and InvoiceNumber tie the sub-line to its parent sale detail and
                /// invoice. InvoiceNumber is an int here, while SaleComboItem stores it as text.
                /// </summary>
                public int SaleDetailCode { get; set; }
                public int InvoiceNumber { get; set; }
                public string ProductBarcode { get; set; }
                public string ProductItemName { get; set; }
                public string ProductGroupName { get; set; }
                public decimal SalePrice { get; set; }
                public decimal ProductGST { get; set; }
                public string ItemStatus { get; set; }
                public string ItemType { get; set; }
                public string CreatedBy { get; set; }
                public DateTime CreatedDate { get; set; }
                public DateTime? LastUpdated { get; set; }
    }
}
