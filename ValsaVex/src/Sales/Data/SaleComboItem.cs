/*
 * Maps tblSaleComboItem. Each row is one item inside a combo sold on an invoice, with a generated
 * Code and a ComboHeaderCode that groups the items of one combo.
 */
using System.Data.Linq.Mapping;

namespace ValsaVex.Sales.Data
{
    /// <summary>
    /// Sales Combo Items
    /// </summary>
    [Table(Name = "tblSaleComboItem")]
    public class SaleComboItem
    {
        [Column(Name = "code", DbType = "INT IDENTITY(1,1) NOT NULL PRIMARY KEY", IsPrimaryKey = true,IsDbGenerated = true)]
        public int Code { get; set; }

        [Column(Name = "comboheadercode", DbType = "INT NOT NULL",UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public int ComboHeaderCode { get; set; }

        /// <summary>
        /// InvoiceNumber is stored as text, so lookups compare strings. For that reason
        /// SaleComboItemPredicate.IsInvoice converts its int argument with ToString.
        /// </summary>
        [Column(Name = "invoicenumber", DbType = "NVARCHAR(MAX) NOT NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string InvoiceNumber { get; set; }

        [Column(Name = "shortname", DbType = "NVARCHAR(MAX) NOT NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string ComboShortName { get; set; }

        [Column(Name = "categoryname", DbType = "NVARCHAR(max) NOT NULL", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public string CategoryName { get; set; }

        /// <summary>
        /// SegmentCode is non-nullable with a column default of 0, so an unset value inserts as 0.
        /// </summary>
        [Column(Name = "segmentcode", DbType = "INT NOT NULL DEFAULT(0)", UpdateCheck = System.Data.Linq.Mapping.UpdateCheck.Never)]
        public int SegmentCode { get; set; }
    }
}
